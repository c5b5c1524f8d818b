/*
 * Runs one gacha draw per button press. Draw logs in, requests one capsule, saves every result as
 * not accepted, then shows each result in GachaResultPopup and marks it accepted once that popup
 * closes. OnFinishedGacha emits after the last result is closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using LansaNo.Core.UI;
using LansaNo.App.Manager;
using LansaNo.App.Network;
using LansaNo.App.Network.Api;
using UniRx;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// ガチャを引く.
    /// </summary>
    public class GachaPresenter : MonoBehaviour
    {
        [SerializeField] private Button _BtnGacha = null;

        /// <summary>
        /// Emits once per finished draw. Only subscribers already attached when it fires receive
        /// it.
        /// </summary>
        private Subject<Unit> _StreamFinished = new Subject<Unit>();

        /// <summary> 引いている最中 </summary>
        private bool _IsDraw;

        /// <summary> 引き終えて結果を全て閉じた </summary>
        public IObservable<Unit> OnFinishedGacha()
        {
            return _StreamFinished;
        }

        private void Start()
        {
            // Clicks made while _IsDraw is true are dropped, so draws never overlap.
            _BtnGacha.OnClickAsObservable()
                .Where(_ => !_IsDraw)
                .Subscribe(_ => StartCoroutine(Draw()));
        }

        private IEnumerator Draw()
        {
            _IsDraw = true;
            List<CapsuleItem> capsules = null;
            // Both requests run between BeginConnect and EndConnect.
            ConnectionManager.Instance.BeginConnect();
            // 初回訪問はシーンのログインを通らないので, ここでログインする.
            yield return ConnectionManager.Instance.Connect(ApiManager.Instance.Login()).Take(1).ToYieldInstruction().AddTo(this);
            // Take(1) ends the wait on the first result, and the callback fills capsules before
            // the loops read it.
            yield return ConnectionManager.Instance.Connect(ApiManager.Instance.Gacha(1, x => capsules = x)).Take(1).ToYieldInstruction().AddTo(this);
            ConnectionManager.Instance.EndConnect();

            // 結果を閉じる前に離れても次回表示できるよう, 未受け取りとして保存する.
            foreach (var capsule in capsules)
            {
                DateTime limitDate;
                DateTime.TryParse(capsule.limit_date, out limitDate);
                SaveManager.Instance.Gacha.NotAccepted.Add(new SaveManager.NotAcceptedData { Id = capsule.id, Code = capsule.code, Name = capsule.name, LimitTicks = limitDate.Ticks });
            }
            SaveManager.Instance.Save();

            // 結果を1つずつ表示し, 閉じたら受け取り済みにする.
            foreach (var capsule in capsules)
            {
                var isNext = false;
                // The prefab is loaded by the capsule's code. If loading gives no result, Item
                // stays null and the popup opens without a sprite.
                Addressables.LoadAsset<GameObject>(capsule.code).Completed += op =>
                {
                    if (op.Result)
                    {
                        capsule.Item = op.Result.GetComponent<Collection.PrefabCollectionItem>();
                    }
                    var param = new PopupParam();
                    param.SetParam(capsule);
                    // Closing the popup sets isNext, which releases the wait below. Results are
                    // therefore shown one at a time, in order.
                    param.SetClose(() => isNext = true);
                    UIManager.Instance.Show(nameof(GachaResultPopup), param);
                };
                // The coroutine waits one frame per check until this capsule's popup has closed.
                while (!isNext) { yield return null; }
                GachaUtility.RegisteredGotPresent(capsule);
            }

            // The flag is cleared before the event fires, so a listener can start a new draw at
            // once.
            _IsDraw = false;
            _StreamFinished.OnNext(Unit.Default);
        }
    }
}
