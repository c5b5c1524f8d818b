/*
 * On a message, changes a box collider's height by Amount over Sec seconds after Delay. At the
 * same time it tweens the offset, so the box ends with its bottom edge at the local origin.
 * StartAct gets events when the height tween starts, and CompleteAct gets them when it completes.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventTweenBoxColliderSize : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private BoxCollider2D _BoxCollider;

        [SerializeField]
        private Ease _Ease = DOTween.defaultEaseType;

        [SerializeField]
        private float Amount;

        [SerializeField]
        private float Sec;

        [SerializeField]
        private float Delay;

        [SerializeField]
        private List<GameObject> StartAct;

        [SerializeField]
        private List<GameObject> CompleteAct;

        public void OnReceive()
        {
            if (_BoxCollider == null)
            {
                return;
            }

            Tween tweener = null;

            // Height
            var size = _BoxCollider.size;
            var to = size.y + Amount;
            // A result of zero or less becomes 0.01, which keeps the box a sliver. For example,
            // height 1 with Amount -3 gives -2, which becomes 0.01.
            to = to > 0.0f ? to : 0.01f;

            tweener = DOTween
                .To(() => _BoxCollider.size, n => _BoxCollider.size = n, new Vector2(size.x, to), Sec)
                .SetDelay(Delay)
                .SetEase(_Ease);

            // Offset
            var offset = _BoxCollider.offset;
            // The offset y ends at half the new height, so the bottom sits at y 0. A height of 3
            // gives an offset of 1.5.
            DOTween
                .To(() => _BoxCollider.offset, n => _BoxCollider.offset = n, new Vector2(offset.x, to / 2.0f), Sec)
                .SetDelay(Delay)
                .SetEase(_Ease);

            // The events hang only on the size tween, but both tweens share Sec, Delay and ease,
            // so they run in step.
            tweener.OnStart(() => StartAct.ForEach(x => x?.SendEvent()));
            tweener.OnComplete(() => CompleteAct.ForEach(x => x?.SendEvent()));
        }
    }
}
