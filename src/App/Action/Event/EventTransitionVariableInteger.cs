/*
 * On a message, compares the integer variable on _Variable with _Value using the operator chosen
 * by _Type, then sends the event to every object in _True or _False, skipping a null list or
 * entry.
 */
using System.Collections.Generic;
using UnityEngine;
using LansaNo.App.Action.Gimmick;

namespace LansaNo.App.Action.Event
{
    public class EventTransitionVariableInteger : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private GameObject _Variable;
        [SerializeField] private int _Type;
        [SerializeField] private int _Value;
        [SerializeField] private List<GameObject> _True;
        [SerializeField] private List<GameObject> _False;

        void IReceiveMessage.OnReceive()
        {
            var value = _Variable.GetComponent<IVariable<int>>().Get();
            var isResult = false;
            // Types 0 to 4 mean ==, >=, >, <= and <; any other type leaves the result false, so
            // _False fires. With type 2, a value of 5 and _Value 5, the result is false.
            switch( _Type )
            {
                case 0: isResult = value == _Value; break;
                case 1: isResult = value >= _Value; break;
                case 2: isResult = value > _Value; break;
                case 3: isResult = value <= _Value; break;
                case 4: isResult = value < _Value; break;
            }
            if( isResult )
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
