/*
 * On each message, moves every listed 2D collider's offset to its stored _Offset; until then the
 * offsets stay as authored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    public class EventColliderChangeOffset : MonoBehaviour, IReceiveMessage
    {
        [System.Serializable]
        public class Data {
            public Collider2D _Coll;
            public Vector2 _Offset;
        }

        [SerializeField]
        private List<Data> _Target;

        private void Start() {
        }


        public void OnReceive() {
            _Target.ForEach(x => {
                x._Coll.offset = x._Offset;
            });
        }
    }
}
