/*
 * When a trigger contact starts between this object and one of the listed colliders, calls
 * TurnBack on the GimmickMoveVelocity on the same object, if there is one. Contacts with any other
 * collider are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace LansaNo.App.Action.Gimmick
{
    public class GimmickTurnBackMoveVelocity : MonoBehaviour
    {
        [SerializeField]
        private List<Collider2D> _Colls;

        private void Start()
        {
            var rigid2d = GetComponent<Rigidbody2D>();
            var gimmickMoveVelocity = GetComponent<GimmickMoveVelocity>();

            // A null list leaves no subscription at all.
            if (_Colls == null)
            {
                return;
            }

            rigid2d.OnTriggerEnter2DAsObservable()
                .Where(x => _Colls.Exists(y => y.gameObject.Equals(x.gameObject)))
                .Subscribe(_ =>
                {
                    gimmickMoveVelocity?.TurnBack();
                });
        }
    }
}
