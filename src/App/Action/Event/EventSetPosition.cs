/*
 * On a message, copies the target's world position onto the moved transform, then sets its Z to 0
 * through the SetPositionZ extension.
 */
using UnityEngine;
using UnityEngine.Serialization;
using LansaNo.Core;

namespace LansaNo.App.Action.Event
{
    /// <summary>
    /// 座標を同期
    /// </summary>
    public class EventSetPosition : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private Transform _Move;
        [FormerlySerializedAs( "_Targer" ), SerializeField] private Transform _Target;

        void IReceiveMessage.OnReceive()
        {
            _Move.position = _Target.position; 
            _Move.SetPositionZ( 0f );
        }
    }
}
