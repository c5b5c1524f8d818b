/*
 * When a message arrives, sets the body type to _RigidbodyType2D on every Rigidbody2D found under
 * the listed objects, their children included, and on each directly listed Rigidbody2D.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    public class EventRigidBodyType : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<Rigidbody2D> _Rigids;
        [SerializeField] private List<GameObject> _GameObjects;
        [SerializeField] private RigidbodyType2D _RigidbodyType2D;

        void IReceiveMessage.OnReceive()
        {
            _GameObjects.SelectMany( x => x.GetComponentsInChildren<Rigidbody2D>() ).Concat( _Rigids ).ToList().ForEach( x => x.bodyType = _RigidbodyType2D );
        }
    }
}
