/*
 * Shows one collectible slot as locked, unlocked or empty according to its PresentItem, and loads
 * the item's prefab through Addressables by its code. A tap on the unlocked state, or OpenForce,
 * opens the CollectionPresenter popup. If the popup opens before loading has finished, it receives
 * a stream that delivers the data on arrival.
 */
using System;
using System.Linq;
using LansaNo.Core.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LansaNo.App.Network.Api;
using LansaNo.App.Master;
using LansaNo.App.Manager;
using UnityEngine.AddressableAssets;
using UniRx;
using UniRx.Triggers;

namespace LansaNo.App.Collection
{
    public class CollectionItem : MonoBehaviour
    {
        [SerializeField] GameObject _Lock = null;
        [SerializeField] GameObject _Unlock = null;
        [SerializeField] GameObject _Empty = null;
        [SerializeField] Image _Item = null;
        /// <summary>
        /// Must be assigned before Start runs; Start reads it with no null check.
        /// </summary>
        public PresentItem Item { get; set; }
        Subject<UniRx.Unit> _OpenStream = new Subject<UniRx.Unit>();
        PrefabCollectionItem _Data;
        /// <summary>
        /// Created only when the popup opens before the prefab has loaded; Load pushes its result
        /// here.
        /// </summary>
        Subject<PrefabCollectionItem> _LoadStream;

        // Use this for initialization
        void Start()
        {
            _Lock.SetActive(false);
            _Unlock.SetActive(false);
            _Empty.SetActive(false);
            // Goods always show as unlocked with their art loading, and can show the empty marker
            // on top as well.
            if (Item.IsGoods) {
                _Unlock.SetActive(true);
                // The image stays hidden until a sprite arrives, and the click filter on
                // _Item.enabled ignores taps until then.
                _Item.enabled = false;
                Load($"{Item.code}");
                if (Item.empty) {
                    _Empty.SetActive(true);
                }
            } else if (Item.got_it || Item.code.Equals("voiceimage_0001")) {
                _Unlock.SetActive(true);
                _Item.enabled = false;
                Load($"{Item.code}");
            } else if (Item.empty) {
                _Empty.SetActive(true);
            } else {
                _Lock.SetActive(true);
            }


            _OpenStream
                .Subscribe(_ => {
                    var param = new PopupParam();
                    var data = new CollectionPresenter.Data();
                    data.Item = Item;
                    data.PCI = _Data;
                    if (_Data == null) {
                        // Each early open replaces the subject, so only the most recent popup gets
                        // the pending load result.
                        data.LoadStream = _LoadStream = new Subject<PrefabCollectionItem>();
                    }
                    param.SetParam(data);
                    UIManager.Instance.Show(nameof(CollectionPresenter), param);
                    SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                });

            _Unlock.GetComponent<Button>()
                .OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Where(_ => _Item.enabled)
                .Subscribe(_ => _OpenStream.OnNext(UniRx.Unit.Default));
        }

        void Load(string code) {
            Addressables.LoadAsset<GameObject>(code)
                .Completed += op => {
                    // Skips the result when the load produced nothing or the image has been
                    // destroyed, because Unity's null check treats destroyed objects as null.
                    if(op.Result && _Item != null) {
                        _Data = op.Result.GetComponent<PrefabCollectionItem>();
                        _Item.sprite = _Data?.Sprite;
                        _Item.enabled = _Item.sprite != null;
                        _LoadStream?.OnNext(_Data);
                    }
                };
        }
        /// <summary>
        /// Opens the popup directly, bypassing the unlock button and the check that the image has
        /// loaded.
        /// </summary>
        public void OpenForce() => _OpenStream.OnNext(UniRx.Unit.Default);
    }
}
