/*
 * On a message, sets mass to _Mass (default 1) on each listed Rigidbody2D, then on every
 * Rigidbody2D found under each listed object and its children.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    public class EventRigidMass : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<Rigidbody2D> _Rigids;
        [SerializeField] private List<GameObject> _GameObjects;
        [SerializeField] private float _Mass = 1f;

        void IReceiveMessage.OnReceive()
        {
            _Rigids.ForEach( x => x.mass = _Mass );
            _GameObjects.ForEach( x => x.GetComponentsInChildren<Rigidbody2D>().ToList().ForEach( y => y.mass = _Mass ) );
        }
    }
}
