/*
 * On a message, copies the target's world position to the moved transform, but only on the axes
 * whose flag is set; with every flag off, the position is written back unchanged.
 */
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    public class EventSetPositionAxis : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private Transform _Move;
        [SerializeField] private Transform _Target;
        [SerializeField] private bool _X = false;
        [SerializeField] private bool _Y = false;
        [SerializeField] private bool _Z = false;
        
        void IReceiveMessage.OnReceive()
        {
            // Position is a struct copy, so it is edited locally and assigned back in a single
            // write.
            var position = _Move.position;
            if( _X ) position.x = _Target.position.x;
            if( _Y ) position.y = _Target.position.y;
            if( _Z ) position.z = _Target.position.z;

            _Move.position = position;
        }
    }
}
