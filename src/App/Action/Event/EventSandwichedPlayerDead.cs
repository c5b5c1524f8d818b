/*
 * Kills the player once it is touching every listed collider at the same time, which means it is
 * squeezed between them. Start makes the targets solid and then keeps a running count of collision
 * enters minus exits between the player's collider and those targets.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using LansaNo.App.Action.Player;

namespace LansaNo.App.Action.Event
{
    public class EventSandwichedPlayerDead : MonoBehaviour
    {
        [SerializeField]
        private List<Collider2D> Targets;

        private void Start()
        {
            // With fewer than two targets, nothing is subscribed and this component does nothing.
            if (Targets == null || Targets.Count < 2)
            {
                return;
            }

            var player = GameObject.FindWithTag("Player")
                .GetComponent<Player.Player>();

            var coll = player
                .GetComponent<Collider2D>();

            var count = 0;

            // Trigger colliders raise no collision events, so the targets are made solid for the
            // enter and exit counts to work.
            Targets.ForEach(x => x.isTrigger = false);

            coll.OnCollisionEnter2DAsObservable()
                .Where(x => Targets.Exists(y => x.gameObject.Equals(y.gameObject)))
                .Subscribe(_ =>
                {
                    count++;

                    // With two targets, touching both brings count to 2 and kills the player.
                    if (count == Targets.Count)
                    {
                        player.SetActionDead();
                    }
                });

            coll.OnCollisionExit2DAsObservable()
                .Where(x => Targets.Exists(y => x.gameObject.Equals(y.gameObject)))
                .Subscribe(_ =>
                {
                    count--;
                });
        }
    }
}
