/*
 * Keeps the box collider off until a message arrives. It then enables the collider and tweens the
 * sprite size and the collider size to _Size. The collider offset moves to half the target height,
 * so the box's bottom stays at the local origin. All three tweens share duration, delay and ease,
 * so they stay in step.
 */
using KoganeUnityLib;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;


namespace LansaNo.App.Action.Event
{
    public class GimmickVine : MonoBehaviour, IReceiveMessage
    {
        public Ease _EaseType;
        [SerializeField]
        private Vector2 _Size;
        [SerializeField]
        private float _Sec;
        [SerializeField]
        private float _Delay;

        public SpriteRenderer _Sprite { get; private set; }
        public BoxCollider2D _BoxColl { get; private set; }


        private void Start()
        {
            _Sprite = GetComponent<SpriteRenderer>();
            _BoxColl = GetComponent<BoxCollider2D>();

            // Start must run before OnReceive, because both components are fetched here.
            _BoxColl.enabled = false;
        }

        private void Update()
        {
        }

        public void OnReceive()
        {
            // The collider is enabled at once, at its current size, even before Delay elapses.
            _BoxColl.enabled = true;
            DOTween.To(() => _Sprite.size, n => _Sprite.size = n, _Size, _Sec).SetDelay(_Delay).SetEase(_EaseType);
            DOTween.To(() => _BoxColl.size, n => _BoxColl.size = n, _Size, _Sec).SetDelay(_Delay).SetEase(_EaseType);
            DOTween.To(() => _BoxColl.offset, n => _BoxColl.offset = n, new Vector2(0.0f, _Size.y / 2.0f), _Sec).SetDelay(_Delay).SetEase(_EaseType);
        }


    }
}
