using KoganeUnityLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;

namespace LansaNo.App.Action.Event
{
    /// <summary>
    /// Moves a body at a fixed velocity once triggered, optionally stopping at a set point and then
    /// firing the complete list.
    /// </summary>
    public class EventRigidVelocity : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private Rigidbody2D _Rigid;

        [SerializeField]
        private Vector2 _Velocity = Vector2.zero;

        [SerializeField]
        [HideInInspector]
        private Vector2 _StopPos = Vector2.zero;

        [SerializeField]
        private bool IsStop;

        [SerializeField]
        private List<GameObject> _CompleteAct = null;

        private Vector2 _InitPos = Vector2.zero;
        private bool IsComplete = false;

        public void OnReceive()
        {
            // The start point is captured at trigger time, so progress toward the stop point is
            // measured from wherever the body is then.
            _InitPos = _Rigid.transform.position;

            _Rigid.bodyType = RigidbodyType2D.Kinematic;
            // Only rotation is frozen, so the velocity set directly each fixed step moves the body.
            _Rigid.constraints = RigidbodyConstraints2D.FreezeRotation;

            // Each call adds another subscription, so receiving twice sets the velocity twice per
            // step.
            this.FixedUpdateAsObservable()
                .Subscribe(_ => _FixedUpdate());
        }

        private void _FixedUpdate()
        {
            // 制限なし
            if (IsStop == false)
            {
                _Rigid.velocity = _Velocity;
                return;
            }

            // 制限あり
            var start = 0f;
            // Progress is the body's offset from the start projected on the way to the stop point,
            // so a start of (0,0), a stop of (4,-4) and a body at (2,-2) give 0.5.
            var stop = (_StopPos - _InitPos).sqrMagnitude;
            var current = Vector2.Dot((Vector2)_Rigid.transform.position - _InitPos, _StopPos - _InitPos);
            // InverseLerp clamps to 0..1, and with the stop point at the start it returns 0, so
            // that stop is never reached.
            var progress = Mathf.InverseLerp(start, stop, current);

            if (progress < 1.0f && IsComplete == false)
            {
                _Rigid.velocity = _Velocity;
                return;
            }

            // IsComplete keeps the snap and the events to a single run, and after that no velocity
            // is set at all.
            if (progress >= 1.0f && IsComplete == false)
            {
                _Rigid.velocity = Vector2.zero;
                _Rigid.transform.position = _StopPos;
                IsComplete = true;

                // Null entries in the list are skipped.
                _CompleteAct.ForEach(x => x?.SendEvent());
            }
        }
    }
}
