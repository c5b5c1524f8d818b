using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    public class EventWait : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<GameObject> _Gameobjects;

        [SerializeField] private float _Sec;

        void IReceiveMessage.OnReceive()
        {
            // Sends to the listed objects after _Sec seconds, unless this object is destroyed first.
            Observable.ReturnUnit().Delay( TimeSpan.FromSeconds( _Sec ) ).Subscribe( _ =>
            {
                _Gameobjects.ForEach( x => x?.SendEvent() );
            } ).AddTo( this );
        }
    }
}
