/*
 * Runs the gacha scene, which has two paths. If the gacha was visited before, Init runs the
 * networked NetworkBase flow, and its StartScene hook fetches medals and replays saved capsule
 * prizes that were not yet accepted. On the first visit, FirstVisited locks the listed buttons and
 * shows the intro. It then waits for the intro to close and for one gacha draw to finish. After
 * that it saves the visited flag, unlocks the bonus menu step, restores the UI and reloads the
 * scene, so the next Init takes the networked path.
 */
namespace LansaNo.App.Scene
{
    using Core.UI;
    using App.Gacha;
    using Manager;
    using Network;
    using Network.Api;
    using System.Collections;
    using System.Collections.Generic;
    using UniRx;
    using UnityEngine;
    using UnityEngine.AddressableAssets;
    using UnityEngine.ResourceManagement;
    using UnityEngine.UI;

    public class Gacha : NetworkBase
    {
        [SerializeField]
        private List<Button> _BtnLockedFirstVisited;
        [SerializeField]
        private List<GameObject> _VisibleFirstVisited;
        [SerializeField]
        private List<GameObject> _InvisibleFirstVisted;

        private void Start()
        {
        }

        protected override void Init()
        {
            // The first visit skips base.Init, so bonuses and campaigns do not run until the
            // reload at the end of FirstVisited; GachaPresenter logs in before its draw.
            if (SaveManager.Instance.Gacha.IsGachaVisited)
            {
                base.Init();
            }
            else
            {
                StartCoroutine(FirstVisited());
            }
        }

        protected override IEnumerator StartScene()
        {
            // The medal request must complete before the pending prizes are checked.
            yield return ConnectionManager.Instance.Connect(ApiManager.Instance.Medal()).Take(1).ToYieldInstruction().AddTo(this);
            if (SaveManager.Instance.Gacha.NotAccepted.Count > 0)
            {
                ConnectionManager.Instance.EndConnect();
                List<SaveManager.NotAcceptedData> notAccepted = SaveManager.Instance.Gacha.NotAccepted;
                List<SaveManager.NotAcceptedData> goods = new List<SaveManager.NotAcceptedData>();
                float now = TimeManager.Instance.NowTime;
                // RemoveAt(i--) keeps the index on the element that slid into the removed slot.
                // For example, with [expired A, valid B], i=0 removes A, i drops to -1, then the
                // loop increments it to 0 and checks B.
                for (int i = 0; i < notAccepted.Count; i++)
                {
                    if (notAccepted[i].IsInTime(now))
                    {
                        goods.Add(notAccepted[i]);
                    }
                    else
                    {
                        notAccepted.RemoveAt(i--);
                    }
                }
                // Saves the pruned list before any popup opens, so expired entries are gone even
                // if the scene is left during the popups.
                SaveManager.Instance.Save();
                // Prizes are shown one at a time. Each iteration waits until its popup is closed
                // before it registers the prize and moves on.
                foreach (SaveManager.NotAcceptedData item in goods)
                {
                    CapsuleItem capsule = new CapsuleItem();
                    capsule.code = item.Code;
                    capsule.name = item.Name;
                    capsule.id = item.Id;
                    bool isNext = false;
                    // The prefab is looked up by the prize's code. If the load yields no result,
                    // capsule.Item stays unset, but the popup is still shown.
                    Addressables.LoadAsset<GameObject>(item.Code).Completed += delegate (IAsyncOperation<GameObject> op) {
                        if (op.Result)
                        {
                            capsule.Item = op.Result.GetComponent<App.Collection.PrefabCollectionItem>();
                        }
                        PopupParam param = new PopupParam();
                        param.SetParam(capsule);
                        param.SetClose(delegate {
                            isNext = true;
                        });
                        UIManager.Instance.Show(nameof(GachaResultPopup), param);
                    };
                    // Polls once per frame until the popup's close callback sets isNext.
                    while (!isNext)
                    {
                        yield return null;
                    }
                    // The prize is registered only after the player has closed its result popup.
                    GachaUtility.RegisteredGotPresent(capsule);
                }
            }
        }

        private IEnumerator FirstVisited()
        {


            yield return null;
            // The intro's close callback completes this subject, which ends the yield at the
            // Take(1) wait below.
            Subject<Unit> streamClose = new Subject<Unit>();
            UIManager.Instance.Show(nameof(FirstVisitedPresenter), null).SetClose(delegate {
                streamClose.OnCompleted();
            });
            // Locks the listed buttons and swaps the two object lists into their first-visit state
            // until a draw has finished.
            _BtnLockedFirstVisited.ForEach(delegate (Button x) {
                x.interactable = false;
            });
            _VisibleFirstVisited.ForEach(delegate (GameObject x) {
                x.SetActive(true);
            });
            _InvisibleFirstVisted.ForEach(delegate (GameObject x) {
                x.SetActive(false);
            });
            yield return streamClose.Take(1).ToYieldInstruction();
            GameObject go = GameObject.FindWithTag("Gacha");
            GachaPresenter gacha = go?.GetComponent<GachaPresenter>();
            // The presenter is found by the "Gacha" tag, and the first visit ends only after its
            // first finished draw.
            yield return gacha.OnFinishedGacha().Take(1).ToYieldInstruction();
            SaveManager.Instance.Gacha.IsGachaVisited = true;
            // Menu reads UnLockedBonus on its next start to reveal the Bonus and Present buttons.
            SaveManager.Instance.Config.MenuProcess = SaveManager.MenuProcessType.UnLockedBonus;
            SaveManager.Instance.Save();
            _BtnLockedFirstVisited.ForEach(delegate (Button x) {
                x.interactable = true;
            });
            _VisibleFirstVisited.ForEach(delegate (GameObject x) {
                x.SetActive(false);
            });
            _InvisibleFirstVisted.ForEach(delegate (GameObject x) {
                x.SetActive(true);
            });
            yield return null;
            // Reloading reruns Init. Since IsGachaVisited is now true, the scene takes the
            // networked base.Init path.
            SceneManager.Instance.Reload();
        }
    }
}
