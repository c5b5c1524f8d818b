/*
 * Runs one tappable bonus ticket: Appear shows it at full opacity and marks it enabled, and a tap
 * fades it out, plays a particle effect and a sound and tells OnStreamTap subscribers. IsShow
 * drops to false at the tap, while IsEnable stays true until the effect's OnFinished hides the
 * button, so callers can tell a ticket on screen from one still fading.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using LansaNo.Core.Effect;
using LansaNo.App.Manager;

namespace LansaNo.App.Bonus
{
    public class BonusTicket : MonoBehaviour
    {
        public bool IsEnable { get; set; }
        public bool IsShow { get; set; }
        private Subject<Unit> _StreamTap;
        private Subject<Unit> _StreamAppear = new Subject<Unit>();

        private void Start()
        {
            var cg = GetComponentInChildren<CanvasGroup>(true);
            var btn = GetComponentInChildren<Button>(true);
            var eft = GetComponentInChildren<EffectParticle>(true);

            var go = btn.gameObject;
            // ThrottleFirst ignores clicks within 0.1 s of an accepted one, and disabling the
            // button blocks further taps until the effect ends.
            btn.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ => 
                {
                    btn.enabled = false;
                    IsShow = false;

                    _StreamTap?.OnNext(Unit.Default);

                    eft.gameObject.SetActive(true);
                    eft.OnFinished = () => 
                    {
                        IsEnable = false;
                        go.SetActive(false);
                        btn.enabled = true;

                        eft.gameObject.SetActive(false);
                    };
                    LeanTween.alphaCanvas(cg, 0.0f, 0.3f);

                    SoundManager.Instance?.PlaySe(SoundManager.Se.BonusTicket);
                });

            _StreamAppear.Subscribe(_ => 
            {
                IsEnable = true;
                IsShow = true;
                cg.alpha = 1.0f;
                go.SetActive(true);
            });

            // An Appear call made before Start is lost, as the subject has no subscriber yet; only
            // an IsEnable set beforehand shows the ticket here.
            go.SetActive(IsEnable);
        }

        public void Appear()
        {
            _StreamAppear?.OnNext(Unit.Default);
        }

        public IObservable<Unit> OnStreamTap()
        {
            return _StreamTap ?? (_StreamTap = new Subject<Unit>());
        }
    }
}
