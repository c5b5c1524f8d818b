/*
 * On a message, reads the boolean variable on _Variable and sends the event to every object in
 * _True or _False to match, skipping a null list or entry.
 */
using System.Collections.Generic;
using UnityEngine;
using LansaNo.App.Action.Gimmick;

namespace LansaNo.App.Action.Event
{
    public class EventTransitionVariableBoolean : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private GameObject _Variable;
        [SerializeField] private List<GameObject> _True;
        [SerializeField] private List<GameObject> _False;

        void IReceiveMessage.OnReceive()
        {
            if( _Variable.GetComponent<IVariable<bool>>().Get() )
            {
                _True?.ForEach( x => x?.SendEvent() );
            }
            else
            {
                _False?.ForEach( x => x?.SendEvent() );
            }
        }
    }
}
