/*
 * On a message, fades every SpriteRenderer under each listed object, children included, to that
 * entry's alpha, using that entry's ease. Each fade runs over Sec seconds after Delay. The events
 * come from separate delayed calls that follow this timing, not from the fade tweens themselves.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventTweenFade : MonoBehaviour, IReceiveMessage
    {
        [System.Serializable]
        public class Data
        {
            public GameObject _GameObject;
            public float _Alpha;
            public Ease EaseType;
        }

        [SerializeField]
        private List<Data> _GameObjects;

        [SerializeField]
        private float Sec = 1.0f;

        [SerializeField]
        private float Delay;

        [SerializeField]
        private List<GameObject> StartAct;

        [SerializeField]
        private List<GameObject> CompleteAct;

        public void OnReceive()
        {
            _GameObjects.ForEach(x =>
            {
                var spriteRenderers = x._GameObject.GetComponentsInChildren<SpriteRenderer>();

                foreach (var sr in spriteRenderers)
                {
                    sr.DOFade(x._Alpha, Sec)
                        .SetDelay(Delay)
                        .SetEase(x.EaseType);
                }
                    
            });

            // StartAct fires once Delay has passed.
            DOVirtual.DelayedCall(Delay, () => StartAct.ForEach(x => x?.SendEvent()))
                .OnComplete(() =>
                {
                    // This call is chained off the first one's completion, so CompleteAct fires at
                    // Delay plus Sec. With a Delay of 0.5 and a Sec of 1, that is 1.5 seconds.
                    DOVirtual.DelayedCall(Sec, () => CompleteAct.ForEach(x => x?.SendEvent()));
                });
        }
    }
}
