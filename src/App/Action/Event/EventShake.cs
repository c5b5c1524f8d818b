/*
 * On a message, shakes each listed object by tweening toward its position offset by _Range over
 * _Sec seconds, with shake easing and a loop count of two.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    public class EventShake : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<GameObject> _GameObjects;
        [SerializeField] private Vector2 _Range = Vector2.zero;
        [SerializeField] private float _Sec = 0.1f;

        void IReceiveMessage.OnReceive()
        {
            _GameObjects.ForEach( x => LeanTween.move( x, x.transform.position + (Vector3)_Range, _Sec ).setEaseShake().setLoopCount( 2 ) );
        }
    }
}
