/*
 * Watches one 2D collider for both collisions and trigger entries by objects tagged _Tag (Player
 * by default, hidden in the inspector). Every such entry calls SendEvent on each non-null target,
 * not only the first.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;

namespace LansaNo.App.Action.Event
{
	public class EventCollisionEnter : MonoBehaviour
	{
        [SerializeField, HideInInspector]
        private string _Tag = "Player";

        [SerializeField]
        private Collider2D _Collider2D;

        [SerializeField]
        private List<GameObject> _Target;

        private void Start()
        {
            // The collision stream checks the tag of the other GameObject.
            _Collider2D.OnCollisionEnter2DAsObservable()
                    .Where(collision => collision.gameObject.CompareTag(_Tag))
                    .Subscribe(_ => {
                        _Target.ForEach(x => {
                            x?.SendEvent();
                        });
                    });

            // The trigger stream checks the tag of the entering Collider2D itself.
            _Collider2D.OnTriggerEnter2DAsObservable()
                .Where(collision => collision.CompareTag(_Tag))
                .Subscribe(_ => {
                    _Target.ForEach(x => {
                        x?.SendEvent();
                    });
                });
        }
	}
}
