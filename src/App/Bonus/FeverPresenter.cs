/*
 * Shows the fever button panel in one of three states and counts down the fever time. Fever, VIP
 * and video-ad availability each come from a stream into a local flag, and every change pushes
 * streamUpdate, which redraws the panel with VIP taking precedence over fever. A final push at the
 * end of Start draws the initial state before any stream has emitted.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using LansaNo.Core.UI;
using LansaNo.App.Scene;
using LansaNo.App.Network;
using LansaNo.App.Manager;
using LansaNo.Ad;

namespace LansaNo.App.Bonus
{
    public class FeverPresenter : UIBase
    {
        [SerializeField]
        private Button _Button;
        [SerializeField]
        private GameObject _Active;
        [SerializeField]
        private GameObject _Disable;
        [SerializeField]
        private GameObject _ActiveInFever;
        [SerializeField]
        private GameObject _ActiveVip;
        [SerializeField]
        private Text _TextSec;

        private void Start()
        {
            var bonus = GameObject.FindWithTag("Bonus").GetComponent<Scene.Bonus>();
            var timer = new TimerUnit();
            var isVip = false;
            var isFever = false;
            var isVideo = true;
            var streamUpdate = new Subject<Unit>();

            streamUpdate.Subscribe(_ =>
            {
                if (isVip)
                {
                    _Button.enabled = false;
                    _Active.SetActive(true);
                    _Disable.SetActive(false);
                    _ActiveVip.SetActive(true);
                    _ActiveInFever.SetActive(false);
                }
                else if (isFever)
                {
                    _Button.enabled = false;
                    _Active.SetActive(true);
                    _Disable.SetActive(false);
                    _ActiveVip.SetActive(false);
                    _ActiveInFever.SetActive(true);
                }
                else
                {
                    _Button.enabled = true;
                    // Outside fever and VIP the button is clickable only while a video ad is
                    // available; isVideo starts true, and stays true when AdVideo provides no
                    // stream.
                    _Button.interactable = isVideo;
                    _Active.SetActive(false);
                    _Disable.SetActive(true);
                    _ActiveVip.SetActive(false);
                    _ActiveInFever.SetActive(false);
                }
            });

            bonus.OnStreamFever()
                .Subscribe(x =>
                {
                    isFever = x;
                    if (x)
                    {
                        // Fever start loads the saved point that the countdown below subtracts the
                        // current time from.
                        timer.Load(SaveManager.Instance.Bonus.BonusTicks);
                    }

                    streamUpdate.OnNext(Unit.Default);
                });


            // Starts at 0, so the text is first written only when the remaining time is non-zero.
            var old = 0;
            // Runs after each frame while the active panel is shown, in VIP as well as fever, and
            // writes the text only when the whole-second value changes.
            this.LateUpdateAsObservable()
                .Where(_ => _Active.activeSelf)
                .Select(_ => Mathf.Max(0, Mathf.FloorToInt(timer - TimeManager.Instance.NowTime)))
                .Where(x => x != old)
                .Do(x => old = x)
                .Subscribe(x =>
                {
                    // Formats seconds as minutes and seconds, two digits each: 125 becomes 02:05.
                    var m = x / 60;
                    var s = x % 60;

                    _TextSec.text = string.Format("{0:D2}:{1:D2}", m, s);
                });

            OnOpen()
                .Subscribe(_ =>
                {
                    PlaySeDecide();
                });

            OnClose()
                .Subscribe(_ =>
                {
                    PlaySeDecide();
                });

            AdVideo.OnStream()?
                .Subscribe(x =>
                {
                    isVideo = x;
                    streamUpdate.OnNext(Unit.Default);
                })
                .AddTo(this);

            GameObject.FindWithTag("Vip").GetComponent<Vip>().OnStreamVip()
                        .Subscribe(x =>
                        {
                            isVip = x;
                            streamUpdate.OnNext(Unit.Default);
                        })
                        .AddTo(this);

            streamUpdate.OnNext(Unit.Default);
        }
    }
}
