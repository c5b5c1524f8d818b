/*
 * On a message, tweens each listed object's scale to _Amount over _Sec seconds; the Vector2
 * converts to a Vector3 whose z is 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    public class EventScaling : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<GameObject> _GameObjects;
        [SerializeField] private Vector2 _Amount = Vector2.zero;
        [SerializeField] private float _Sec = 1f;

        void IReceiveMessage.OnReceive()
        {
            _GameObjects.ForEach( x => LeanTween.scale( x, _Amount, _Sec ) );
        }
    }
}
