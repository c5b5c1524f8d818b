/*
 * Handles the player-facing side of requests. BeginConnect opens a Connection waiting popup and
 * EndConnect asks it to close, while Connect subscribes to an ApiManager-style observable and
 * turns error results into popups. Connect emits no values and completes only after a result that
 * isn't an error. An error shows either a maintenance message that returns to the Menu scene when
 * closed, or an Error popup whose decide action retries by resubscribing to the same stream and
 * whose cancel action returns to Menu. Connect never opens or closes the waiting popup, so
 * BeginConnect and EndConnect have to be called separately.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using LansaNo.Utility;

namespace LansaNo.App.Network
{
    /// <summary>
    /// 通信管理.
    /// </summary>
    public class ConnectionManager : LansaNo.Core.Singleton<ConnectionManager>
    {

        /// <summary>
        /// 通信通知ストリーム.
        /// </summary>
        private Subject<Unit> _StreamConnect;


        /// <summary>
        /// 通信待機開始.
        /// </summary>
        public void BeginConnect()
        {
            //  UI起動.
            {
                // The Data object is shared with the popup; setting its IsReqClose is the only way
                // this class closes it, because the Connection presenter watches that flag.
                var data = new Presenter.Connection.Data();

                //  起動.
                var param = new Core.UI.PopupParam().SetParam(data);

                Manager.UIManager.Instance.Show(nameof(Presenter.Connection), param);

                //  ストリーム生成.
                _StreamConnect = new Subject<Unit>();

                // Because of Take(1), only the first EndConnect after this BeginConnect closes the
                // popup. A second BeginConnect replaces _StreamConnect, so from then on EndConnect
                // reaches only the newest popup.
                _StreamConnect.Take(1).
                    Subscribe(_ =>
                    {
                        data.IsReqClose = true;
                    });
            }
        }

        /// <summary>
        /// 通信待機終了.
        /// </summary>
        public void EndConnect()
        {
            // EndConnect before any BeginConnect does nothing.
            if (null == _StreamConnect)
            {
                return;
            }

            _StreamConnect.OnNext(Unit.Default);
        }

        /// <summary>
        /// 通信.
        /// </summary>
        public IObservable<ApiResult> Connect(IObservable<ApiResult> stream)
        {
            return Observable.Create<ApiResult>(
                observer =>
                {
                    //  通信.
                    UnityAction connect = Utility.Utility.Nothing;

                    // connect is assigned a second time so the lambda can refer to itself: the
                    // retry action calls connect() again, which resubscribes to stream and, for a
                    // cold ApiManager observable, sends the request again.
                    connect = () => 
                    {
                        // Take(1) reads a single result on each attempt.
                        stream.Take(1).
                            Subscribe(result =>
                            {
                                //  エラー.
                                if (result.IsError)
                                {
                                    //  メンテ.
                                    if (result.Status == NetworkStatus.Status.Maintenance)
                                    {
                                        // Maintenance responses are parsed as CommonData, and
                                        // maintenance_info.message is shown under the Error4 text
                                        // as title.
                                        var common_data = JsonUtility.FromJson<Api.CommonData>(result.Json);

                                        string title = TextData.Get("Error4");
                                        string message = string.Format("{0}", common_data.maintenance_info.message);

                                        Manager.UIManager.Instance.Show(
                                            nameof(Presenter.MessagePopup),
                                            new Core.UI.PopupParam().SetParam<Presenter.MessagePopup.PopupParam>(
                                                Presenter.MessagePopup.GetParamOne(title, message)))
                                        .SetClose(() =>
                                        {
                                            //  メニューへ戻る.
                                            Manager.SceneManager.Instance.Change(
                                                    nameof(Scene.Menu), isAnimation:true);
                                        });
                                    }
                                    else
                                    {
                                        Core.UI.PopupParam param = new Core.UI.PopupParam();

                                        param.SetParam(result);


                                        param.SetDecide(() =>
                                        {
                                            // The retry waits one frame through DelayFrame(1)
                                            // rather than resubscribing inside the decide
                                            // callback; AddTo(this) drops it if this manager is
                                            // destroyed first.
                                            Observable.ReturnUnit().DelayFrame(1).Subscribe(_ =>
                                            {
                                                connect();
                                            })
                                            .AddTo(this);
                                        });

                                        param.SetCancel(() =>
                                        {
                                            //  メニューへ戻る.
                                            Manager.SceneManager.Instance.Change(
                                                    nameof(Scene.Menu), isAnimation:true);
                                        });

                                        Manager.UIManager.Instance.Show(nameof(Presenter.Error), param);
                                    }
                                }
                                //  正常.
                                else
                                {
                                    // Success completes without passing the result on, so
                                    // subscribers learn only that the call finished; response data
                                    // is handled inside ApiManager's callbacks.
                                    observer.OnCompleted();
                                }
                            })
                            .AddTo(this);
                    };

                    connect();

                    // Disposing this runs only Utility.Utility.Nothing; the inner subscriptions
                    // are tied to this component through AddTo(this) instead.
                    return Disposable.Create(Utility.Utility.Nothing);
                });
        }
    }
}
