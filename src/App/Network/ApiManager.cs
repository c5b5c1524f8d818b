/*
 * Wraps each server call made through the serialized _Api object in a cold UniRx observable that
 * pushes the ApiResult handed back by _Api and then completes, whether the call succeeded or not,
 * so failures arrive as values rather than through OnError. Nothing is sent when a method is
 * called; each subscription runs the request again, which is what lets ConnectionManager.Connect
 * retry by resubscribing. On success, most methods parse result.Json with JsonUtility and then
 * either write fields into SaveManager and call Save, or hand the parsed data to the caller's
 * callback before the result is emitted. Login has to succeed first, because it stores the user id
 * that most other calls read from SaveManager.Instance.Gacha.UserId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using UniRx;

namespace LansaNo.App.Network
{
    /// <summary>
    /// 通信管理.
    /// </summary>
    public class ApiManager : LansaNo.Core.Singleton<ApiManager>
    {

        /// <summary>
        /// Every public method here calls one member of _Api and does its work in the callback
        /// passed to it.
        /// </summary>
        [SerializeField] private LansaNo.App.Network.Api.Api _Api = null;


        /// <summary>
        /// 初期化
        /// </summary>
        void Awake()
        {
            //  重複チェック.
            if (ApiManager.Instance != this)
            {
                // A second ApiManager that isn't the singleton Instance removes its whole
                // GameObject, not only this component.
                Destroy(gameObject);
                return;
            }
        }

        /// <summary>
        /// ログインAPI.
        /// </summary>
        public IObservable<ApiResult> Login()
        {
            // Observable.Create defers everything to Subscribe: building the observable sends
            // nothing, and each subscriber triggers its own Login request.
            return Observable.Create<ApiResult>(
                observer =>
                {
                    // Disposing the subscription only runs Utility.Utility.Nothing; the request
                    // already handed to _Api is not cancelled by anything in this method.
                    IDisposable disposable = Disposable.Create(Utility.Utility.Nothing);

                    Log("login start");

                    //  未ログイン.
                    if (string.IsNullOrEmpty(Manager.SaveManager.Instance.Gacha.UserId))
                    {
                        // An empty UserId means no login has stored an id yet, so the server is
                        // asked to log in with the saved Guid.
                        Log("login first");

                        //  API実行.
                        _Api.Login
                        (
                            Manager.SaveManager.Instance.Gacha.Guid,
                            (result) =>
                            {
                                //  正常.
                                if (result.IsFine)
                                {
                                    Log("login ok");

                                    //  セーブデータに保存.
                                    var data = JsonUtility.FromJson<Api.LoginData>(result.Json);

                                    //  ユーザーID.
                                    Manager.SaveManager.Instance.Gacha.UserId = data.user.id.ToString();

                                    // Saving right away keeps the id across restarts, and on the
                                    // next Login the non-empty UserId skips the request.
                                    Manager.SaveManager.Instance.Save();
                                }
                                else
                                {
                                    Log("login error");

                                    //  ユーザーIDが空の場合は新規生成.
                                    if (string.IsNullOrEmpty(Manager.SaveManager.Instance.Gacha.UserId))
                                    {
                                        // A failed first login that left no id replaces the Guid,
                                        // so a retry through ConnectionManager.Connect sends a new
                                        // one instead of the one that just failed.
                                        Manager.SaveManager.Instance.Gacha.Guid = System.Guid.NewGuid().ToString();

                                        Manager.SaveManager.Instance.Save();
                                    }
                                }

                                // The result is emitted on failure too; callers check Status or
                                // IsError instead of waiting for OnError.
                                observer.OnNext(result);

                                // OnCompleted follows the single OnNext, so operators such as
                                // Take(1) or waiting for the last value see exactly this one item.
                                observer.OnCompleted();
                            }
                        );
                    }
                    else
                    {
                        // Already logged in: no request is made, and a locally built OK result is
                        // emitted synchronously while Subscribe is still running.
                        Log(string.Format("login finished up. {0}", Manager.SaveManager.Instance.Gacha.UserId));

                        observer.OnNext(new ApiResult(NetworkStatus.Status.OK));

                        observer.OnCompleted();
                    }

                    return disposable;
                });
        }

        /// <summary>
        /// チケット枚数取得API.
        /// </summary>
        public IObservable<ApiResult> Ticket(int normal, int gold, UnityAction cb)
        {
            // normal and gold are passed to _Api.Ticket unchanged, together with the saved user
            // id.
            return Observable.Create<ApiResult>(
                observer =>
                {
                    IDisposable disposable = Disposable.Create(Utility.Utility.Nothing);

                    Log("ticket start");

                    //  API実行.
                    _Api.Ticket
                    (
                        Manager.SaveManager.Instance.Gacha.UserId,
                        normal,
                        gold,
                        (result) =>
                        {
                            //  正常.
                            switch (result.Status)
                            {
                                // Switching on OK is the same test as IsFine; every other status,
                                // including None, only logs.
                                case NetworkStatus.Status.OK:
                                {
                                    Log("ticket ok");

                                    //  セーブデータに保存.
                                    Api.TicketsData data = JsonUtility.FromJson<Api.TicketsData>(result.Json);

                                    // The three counts replace the saved ones, and the server's
                                    // GameTicketNum is stored as the platinum count.
                                    Manager.SaveManager.Instance.Gacha.TicketNormal   = data.NormalTicketNum;
                                    Manager.SaveManager.Instance.Gacha.TicketGold     = data.GoldTicketNum;
                                    Manager.SaveManager.Instance.Gacha.TicketPlatinum = data.GameTicketNum;

                                    Manager.SaveManager.Instance.Save();

                                    // cb runs only for an OK status and only after the save, so it
                                    // can read the new counts back from SaveManager.
                                    cb?.Invoke();
                                }
                                break;

                                default:
                                {
                                    // Any non-OK status leaves the saved counts alone and never
                                    // calls cb.
                                    Log("ticket error");
                                }
                                break;
                            }

                            observer.OnNext(result);

                            observer.OnCompleted();
                        }
                    );

                    return disposable;
                });
        }

        /// <summary>
        /// プレゼントボックスAPI.
        /// </summary>
        public IObservable<ApiResult> Collection(UnityAction<List<Api.PresentItem>> cb)
        {
            // Same pattern as Ticket, but nothing is saved: the parsed present list only goes to
            // the callback.
            return Observable.Create<ApiResult>(
                observer =>
                {
                    IDisposable disposable = Disposable.Create(Utility.Utility.Nothing);

                    Log("collection start");

                    //  API実行.
                    _Api.Present
                    (
                        Manager.SaveManager.Instance.Gacha.UserId,
                        (result) =>
                        {
                            //  正常.
                            switch (result.Status)
                            {
                                case NetworkStatus.Status.OK:
                                {
                                    Log("collection ok");

                                    //  一覧を取得する.
                                    var data = JsonUtility.FromJson<Api.PresentData>(result.Json);

                                    // data.presents goes to cb exactly as parsed; a null cb is
                                    // skipped by the ?. call.
                                    cb?.Invoke(data.presents);
                                }
                                break;

                                default:
                                {
                                    Log("collection error");
                                }
                                break;
                            }

                            observer.OnNext(result);

                            observer.OnCompleted();
                        }
                    );

                    return disposable;
                });
        }

        /// <summary>
        /// ガチャAPI.
        /// </summary>
        public IObservable<ApiResult> Gacha(int times, UnityAction<List<Api.CapsuleItem>> cb)
        {
            // times goes to _Api.Gacha with the user id; nothing here checks its range, so zero or
            // negative counts reach the API as given.
            return Observable.Create<ApiResult>(
                observer =>
                {
                    IDisposable disposable = Disposable.Create(Utility.Utility.Nothing);

                    Log("gacha start");

                    //  API実行.
                    _Api.Gacha
                    (
                        Manager.SaveManager.Instance.Gacha.UserId,
                        times,
                        (result) =>
                        {
                            //  正常.
                            if (result.IsFine)
                            {
                                Log("gacha ok");

                                //  チケット枚数を保存.
                                Api.CapsuleData data = JsonUtility.FromJson<Api.CapsuleData>(result.Json);

                                // The capsule response also carries ticket counts, which overwrite
                                // the saved ones before cb receives data.capsules.
                                Manager.SaveManager.Instance.Gacha.TicketNormal   = data.NormalTicketNum;
                                Manager.SaveManager.Instance.Gacha.TicketGold     = data.GoldTicketNum;
                                Manager.SaveManager.Instance.Gacha.TicketPlatinum = data.GameTicketNum;

                                Manager.SaveManager.Instance.Save();

                                // cb is called only on success, after the save, with the capsule
                                // list from the same response.
                                cb?.Invoke(data.capsules);
                            }
                            else
                            {
                                Log("gacha error");
                            }

                            observer.OnNext(result);

                            observer.OnCompleted();
                        }
                    );

                    return disposable;
                });
        }

        /// <summary>
        /// 交換取消API.
        /// </summary>
        public IObservable<ApiResult> CancelGoods(int capsule_id)
        {
            // capsule_id is forwarded to _Api.CancelPresent without any check.
            return Observable.Create<ApiResult>(
                observer =>
                {
                    IDisposable disposable = Disposable.Create(Utility.Utility.Nothing);

                    Log("cancel start");

                    //  API実行.
                    _Api.CancelPresent
                    (
                        Manager.SaveManager.Instance.Gacha.UserId,
                        capsule_id,
                        (result) =>
                        {
                            //  正常.
                            if (result.IsFine)
                            {
                                // No save data changes on either branch; only the status may be
                                // rewritten below.
                                Log("cancel ok");
                            }
                            else
                            {
                                Log("cancel error");

                                //  後続処理は問題無いので正常扱いにする.
                                if (result.Status >= NetworkStatus.Status.Bad)
                                {
                                    // Bad and above (Bad/UserSuspended 5 through Max 9) become OK
                                    // on the same result object, so IsError is false and
                                    // ConnectionManager.Connect completes normally. Error, Timeout
                                    // and Maintenance (2 to 4) stay errors and still open its
                                    // popups.
                                    result.Status = NetworkStatus.Status.OK;
                                }
                            }

                            observer.OnNext(result);

                            observer.OnCompleted();
                        }
                    );

                    return disposable;
                });
        }

        /// <summary>
        /// 勲章カウントAPI.
        /// </summary>
        public IObservable<ApiResult> Medal()
        {
            return Observable.Create<ApiResult>(
                observer =>
                {
                    IDisposable disposable = Disposable.Create(Utility.Utility.Nothing);

                    Log("medal start");

                    //  API実行.
                    _Api.Medal
                    (
                        Manager.SaveManager.Instance.Gacha.UserId,
                        (result) =>
                        {
                            //  正常.
                            if (result.IsFine)
                            {
                                // Only an OK result changes RaphaelMedal, set from medals.number;
                                // on failure the previously saved count remains.
                                Log("medal ok");

                                //  勲章数を保存.
                                Manager.SaveManager.Instance.Gacha.RaphaelMedal = JsonUtility.FromJson<Api.MedalData>(result.Json).medals.number;
                                Manager.SaveManager.Instance.Save();
                            }
                            else
                            {
                                Log("medal error");
                            }

                            observer.OnNext(result);

                            observer.OnCompleted();
                        }
                    );

                    return disposable;
                });
        }

        /// <summary>
        /// ログインボーナス進捗API.
        /// </summary>
        public IObservable<ApiResult> LoginBonus()
        {
            return Observable.Create<ApiResult>(
                observer =>
                {
                    IDisposable disposable = Disposable.Create(Utility.Utility.Nothing);

                    Log("login bonus start");

                    //  API実行.
                    _Api.LoginBonus
                    (
                        Manager.SaveManager.Instance.Gacha.UserId,
                        (result) =>
                        {
                            //  正常.
                            if (result.IsFine)
                            {
                                // LoginBonus.Count is replaced with login_counts.cnt and saved;
                                // this method takes no callback, so callers read the count back
                                // from SaveManager.
                                Log("login bonus ok");

                                //  ログイン回数を保存.
                                Manager.SaveManager.Instance.LoginBonus.Count = JsonUtility.FromJson<Api.LoginBonusData>(result.Json).login_counts.cnt;
                                Manager.SaveManager.Instance.Save();
                            }
                            else
                            {
                                Log("login bonus error");
                            }

                            observer.OnNext(result);

                            observer.OnCompleted();
                        }
                    );

                    return disposable;
                });
        }

        /// <summary>
        /// ログインボーナス一覧API.
        /// </summary>
        public IObservable<ApiResult> LoginBonusList(UnityAction<List<Api.LoginBonusItem>> cb)
        {
            return Observable.Create<ApiResult>(
                observer =>
                {
                    IDisposable disposable = Disposable.Create(Utility.Utility.Nothing);

                    // This request and the next two send no user id, so they don't depend on Login
                    // having run.
                    Log("login bonus list start");

                    //  API実行.
                    _Api.LoginBonusList
                    (
                        (result) =>
                        {
                            //  正常.
                            if (result.IsFine)
                            {
                                Log("login bonus list ok");

                                Api.LoginBonusListData data = JsonUtility.FromJson<Api.LoginBonusListData>(result.Json);

                                // The parsed present_lists goes to cb; nothing from it is saved.
                                cb?.Invoke(data.present_lists);
                            }
                            else
                            {
                                Log("login bonus list error");
                            }

                            observer.OnNext(result);

                            observer.OnCompleted();
                        }
                    );

                    return disposable;
                });
        }

        /// <summary>
        /// バージョンチェックAPI.
        /// </summary>
        public IObservable<ApiResult> VersionChecks(UnityAction<Api.VersionChecksItem> cb)
        {
            return Observable.Create<ApiResult>(
                observer =>
                {
                    IDisposable disposable = Disposable.Create(Utility.Utility.Nothing);

                    Log("versionchecks start");

                    //  API実行.
                    _Api.VersionChecks
                    (
                        (result) =>
                        {
                            //  正常.
                            if (result.IsFine)
                            {
                                Log("versionchecks ok");

                                Api.VersionChecksData data = JsonUtility.FromJson<Api.VersionChecksData>(result.Json);

                                // cb receives data.results, a single VersionChecksItem rather than
                                // a list.
                                cb?.Invoke(data.results);
                            }
                            else
                            {
                                Log("versionchecks error");
                            }

                            observer.OnNext(result);

                            observer.OnCompleted();
                        }
                    );

                    return disposable;
                });
        }

        /// <summary>
        /// キャンペーンAPI.
        /// </summary>
        public IObservable<ApiResult> Campaign(UnityAction<Api.CampaignData> cb)
        {
            return Observable.Create<ApiResult>(
                observer =>
                {
                    IDisposable disposable = Disposable.Create(Utility.Utility.Nothing);

                    Log("campaign start");

                    //  API実行.
                    _Api.Campaign
                    (
                        (result) =>
                        {
                            //  正常.
                            if (result.IsFine)
                            {
                                Log("campaign ok");

                                // The whole response is parsed as CampaignData and passed to cb;
                                // nothing is saved.
                                cb?.Invoke(JsonUtility.FromJson<Api.CampaignData>(result.Json));
                            }
                            else
                            {
                                Log("campaign error");
                            }

                            observer.OnNext(result);

                            observer.OnCompleted();
                        }
                    );

                    return disposable;
                });
        }

        void Log(string str)
        {
        }
    }
}
