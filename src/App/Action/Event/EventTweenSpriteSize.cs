/*
 * On a message, tweens the sprite renderer's size to _Size over Sec seconds after Delay with the
 * chosen ease. StartAct gets events when the tween starts, and CompleteAct gets them when it
 * finishes.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventTweenSpriteSize : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private SpriteRenderer _SpriteRenderer;

        [SerializeField]
        private Vector2 _Size = Vector2.zero;

        [SerializeField]
        private Ease _Ease = DOTween.defaultEaseType;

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
            // Without a renderer nothing happens, and neither list gets an event.
            if (_SpriteRenderer == null)
            {
                return;
            }

            // SpriteRenderer.size only changes what is drawn when the draw mode is Sliced or
            // Tiled.
            DOTween
                .To(() => _SpriteRenderer.size, n => _SpriteRenderer.size = n, _Size, Sec)
                .SetDelay(Delay)
                .SetEase(_Ease)
                .OnStart(() => StartAct.ForEach(x => x?.SendEvent()))
                .OnComplete(() => CompleteAct.ForEach(x => x?.SendEvent()));
        }
    }
}
