/*
 * Relays a received message by calling SendEvent on every non-null target, so one event can fan
 * out to many objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LansaNo.App.Action.Event
{
    public class EventReceive : MonoBehaviour, IReceiveMessage
	{
        [SerializeField]
        private List<GameObject> _Target;

        public void OnReceive() {
            _Target.ForEach(x => {
                x?.SendEvent();
            });
        }

    }
}
