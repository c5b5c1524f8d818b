/*
 * On a message, tweens each listed object's position over Sec seconds after Delay, each with its
 * own ease. MovePos is either an absolute target or an offset from where the object stands.
 * StartAct gets events once Delay elapses and CompleteAct a further Sec later. Messages that
 * arrive before then are ignored.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventTweenMovePos : MonoBehaviour, IReceiveMessage
    {
        [System.Serializable]
        public class Data
        {
            public GameObject _GameObject;
            public Ease _EaseType;
            public Vector2 MovePos;
            public bool IsRelative;
        }

        [SerializeField]
        private List<Data> _GameObjects;

        [SerializeField]
        private float Sec;

        [SerializeField]
        private float Delay;

        [SerializeField]
        private List<GameObject> StartAct;

        [SerializeField]
        private List<GameObject> CompleteAct;

        /// <summary>
        /// This starts true so that the first message is accepted. It stays false while a move
        /// sequence is running.
        /// </summary>
        private bool IsComplete = true;

        public void OnReceive()
        {
            if (IsComplete == false)
            {
                return;
            }
            IsComplete = false;
                      
            _GameObjects.ForEach(x =>
            {
                if (x.IsRelative == false)
                {
                    // MovePos becomes a Vector3 with z 0, so an absolute move also sets z to 0.
                    x._GameObject.transform.DOMove(x.MovePos, Sec)
                        .SetDelay(Delay)
                        .SetEase(x._EaseType);
                }
                else
                {
                    // SetRelative makes MovePos an offset from the start position. For example,
                    // starting at (2,1), a MovePos of (0,3) ends at (2,4).
                    x._GameObject.transform.DOMove(x.MovePos, Sec)
                        .SetDelay(Delay)
                        .SetEase(x._EaseType)
                        .SetRelative();
                }                            
            });

            DOVirtual.DelayedCall(Delay, () => StartAct.ForEach(x => x?.SendEvent()))
                .OnComplete(() =>
                {
                    DOVirtual.DelayedCall(Sec, () => {
                        CompleteAct.ForEach(x => x?.SendEvent());
                        // New messages are accepted again only after CompleteAct has been sent,
                        // which is Delay plus Sec after the message.
                        IsComplete = true;
                    });
                });
        }
    }
}
