/*
 * On a message, sets linear drag to _Amount on every Rigidbody2D under the listed objects,
 * children included, and on each directly listed Rigidbody2D.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    public class EventRigidLinearDrag : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<Rigidbody2D> _Rigids;
        [SerializeField] private List<GameObject> _GameObjects;
        [SerializeField] private float _Amount;

        void IReceiveMessage.OnReceive()
        {
            _GameObjects.SelectMany( x => x.GetComponentsInChildren<Rigidbody2D>() ).Concat( _Rigids ).ToList().ForEach( x => x.drag = _Amount );
        }
    }
}
