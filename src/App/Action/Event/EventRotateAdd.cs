/*
 * On a message, tweens each listed object's Z rotation by _Amount over _Sec seconds, optionally
 * choosing the sign by which side of the player the object stands on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    public class EventRotateAdd : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<GameObject> _GameObjects;
        [SerializeField] private float _Amount;
        [SerializeField] private float _Sec = 1f;
        [SerializeField] private bool _IsDirAdjust = true;

        void IReceiveMessage.OnReceive()
        {
            var player = GameObject.FindWithTag( Tag.Player );
            _GameObjects.ForEach( x =>
            {
                var amount = _Amount;
                if( _IsDirAdjust )
                {
                    // An object at or right of the player keeps the sign, and one to its left
                    // flips it, so 90 becomes -90; with no player, the nullable comparison is
                    // false and the amount is negated.
                    amount *= (player?.transform.position.x <= x.transform.position.x ? 1 : -1);
                }
                LeanTween.rotateZ( x, x.transform.eulerAngles.z + amount, _Sec );
            } );
        }
    }
}
