/*
 * Detail popup for one collection item. On each open it reads the Data param and fills the name,
 * description, voice button state, sprite and audio clip. If the prefab is still loading, it takes
 * the first value from LoadStream instead. The voice button plays the clip and flags SoundManager
 * while it plays. The share button passes the current sprite and the owned state to a Share
 * component found by tag.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core.UI;
using LansaNo.App.Master;
using LansaNo.App.Manager;
using LansaNo.App.Network.Api;

namespace LansaNo.App.Collection
{
    public class CollectionPresenter : UIBase
    {
        [SerializeField] Text _TextName = null;
        [SerializeField] Text _TextDescription = null;
        [SerializeField] Button _BtnVoice = null;
        [SerializeField] Button _BtnShare = null;
        [SerializeField] Image _GoodsItem = null;
        [SerializeField] AudioSource _AudioSource = null;

        // Use this for initialization
        void Start()
        {
            // Updated on each open and read later by the share handler, so sharing reflects the
            // item shown most recently.
            var isGot = false;
            OnOpen()
                .Subscribe(_ => {
                    var param = _PopupParam.GetParam<Data>();
                    _TextName.text = param.Item.name;
                    _TextDescription.text = PresentAssetsUtil.GetDescription(param.Item.code);
                    _BtnVoice.interactable = param.Item.IsVoice;
                    _GoodsItem.sprite = param.PCI?.Sprite;
                    _AudioSource.clip = param.PCI?.Audio;
                    isGot = param.Item.got_it;
                    if(param.LoadStream != null) {
                        // Take(1) ends the subscription after the single load result, so a reused
                        // stream cannot overwrite later opens.
                        param.LoadStream
                            .Take(1)
                            .Subscribe(x => {
                                _GoodsItem.sprite = x?.Sprite;
                                _AudioSource.clip = x?.Audio;
                            })
                            .AddTo(this);
                    }
                });

            OnClose()
                .Subscribe(_ => PlaySeDecide());

            IDisposable dispose = null;
            _BtnVoice.OnClickAsObservable()
                .Subscribe(_ => {
                    // Disposes any earlier watcher, so repeated taps restart playback with one
                    // watcher only.
                    dispose?.Dispose();
                    SoundManager.Instance.IsPlayingVoice = true;
                    _AudioSource?.Play();
                    // Polls every frame until the clip stops, then clears IsPlayingVoice and ends
                    // itself.
                    dispose = this.UpdateAsObservable()
                        .Where(__ => !_AudioSource.isPlaying)
                        .Subscribe(__ => {
                            dispose?.Dispose();
                            SoundManager.Instance.IsPlayingVoice = false;
                        })
                        .AddTo(this);
                });
            _BtnShare.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ => GameObject.FindWithTag("Share").GetComponent<Utility.Share>().Goods(_GoodsItem.sprite, isGot));
        }
        /// <summary>
        /// Payload built by CollectionItem: PCI is null while the prefab is still loading, and
        /// LoadStream is set only in that case.
        /// </summary>
        public class Data
        {
            public PresentItem Item { get; set; }
            public PrefabCollectionItem PCI { get; set; }
            public IObservable<PrefabCollectionItem> LoadStream { get; set; }
        }
    }
}
