/*
 * Holds each listed collider in the opposite of its _Value from Start. On a message it sets the
 * collider to _Value, and repeated messages keep it there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    public class EventColliderActivate : MonoBehaviour, IReceiveMessage 
	{
        [System.Serializable]
        public class Data
        {
            public Collider2D _Coll;
            public bool _Value;
        }

        [SerializeField]
        private List<Data> _Target;

        /// <summary>
        /// The inverse state is applied here so the message produces a visible change.
        /// </summary>
        private void Start() => _Target.ForEach(x => x._Coll.enabled = !x._Value);

        public void OnReceive() {
            _Target.ForEach(x => x._Coll.enabled = x._Value);
        }

	}
}
