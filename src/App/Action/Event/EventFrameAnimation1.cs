/*
 * Pops a target in and out between two points. Each message toggles it: showing moves it from
 * _StartPos to _MovePos while growing it from ScaleMin to its original scale, and hiding reverses
 * both, then deactivates the target. IsPlaying blocks messages while a move is running, and IsShow
 * records which way the next message goes. Each of the four act lists gets SendEvent at the start
 * or end of its phase.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using LansaNo.Utility;

namespace LansaNo.App.Action.Event
{
    public class EventFrameAnimation1 : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private GameObject _Target;

        [SerializeField]
        private Transform _StartTrans;

        [SerializeField]
        private Transform _MoveTrans;

        [SerializeField]
        private float MoveSec = .2f;

        [SerializeField]
        private List<GameObject> ShowStartAct;
        
        [SerializeField]
        private List<GameObject> ShowCompleteAct;
        
        [SerializeField]
        private List<GameObject> HideStartAct;
        
        [SerializeField]
        private List<GameObject> HideCompleteAct;

        private const float ScaleMin = 0.1f;

        public Vector2 _StartPos { get; private set; }
        
        public Vector2 _MovePos { get; private set; }

        public Vector3 _DefaultScale { get; private set; }

        public bool IsPlaying { get; private set; }

        public bool IsShow { get; private set; }

        /// <summary>
        /// Positions and scale are captured before the target is shrunk and hidden, so
        /// _DefaultScale holds the authored scale.
        /// </summary>
        private void Awake() {
            _StartPos = _StartTrans.position;
            _MovePos = _MoveTrans.position;
            _DefaultScale = _Target.transform.localScale;
            // The target starts at ScaleMin, not zero, and the show tween grows it from there.
            _Target.transform.localScale = new Vector2(ScaleMin, ScaleMin);
            _Target.transform.position = _StartPos;
            _Target.SetActive(false);
        }

        private void Start() {
        }

        public void OnReceive() {

            // With the default MoveSec of 0.2, a second message within 0.2 s of the first is
            // dropped.
            if (IsPlaying) return;

            IsPlaying = true;

            if (IsShow == false) {
                
                ShowStartAct.ForEach(x => {
                    x?.SendEvent();
                });
                
                _Target.SetActive(true);
                _Target.transform.DOMove(_MovePos, MoveSec).SetEase(Ease.Linear);
                _Target.transform.DOScale(_DefaultScale, MoveSec).SetEase(Ease.Linear);
                
                // The flags flip only after a delay equal to the tween time, so the next message
                // sees the finished state.
                DOVirtual.DelayedCall(MoveSec, () => {
                    ShowCompleteAct.ForEach(x => {
                        x?.SendEvent();
                    });
                    IsPlaying = false;
                    IsShow = true;
                });
                
            }
            else {
                
                HideStartAct.ForEach(x => {
                    x?.SendEvent();
                });
                
                _Target.transform.DOMove(_StartPos, MoveSec).SetEase(Ease.Linear);
                _Target.transform.DOScale(new Vector2(ScaleMin, ScaleMin), MoveSec).SetEase(Ease.Linear);

                DOVirtual.DelayedCall(MoveSec, () => {
                    HideCompleteAct.ForEach(x => {
                        x?.SendEvent();
                    });
                    // The target is deactivated only after it has shrunk back to _StartPos.
                    _Target.SetActive(false);
                    IsPlaying = false;
                    IsShow = false;
                });
            }
        }

    }
}
