/*
 * On a message, writes _Value into the integer variable component on _Variable; nothing happens if
 * that object has no such component.
 */
using UnityEngine;
using LansaNo.App.Action.Gimmick;

namespace LansaNo.App.Action.Event
{
    public class EventVariableInteger : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private GameObject _Variable;
        [SerializeField] private int _Value;

        void IReceiveMessage.OnReceive()
        {
            var variable = _Variable.GetComponent<IVariable<int>>();
            if( variable == null ) return;
            variable.Set( _Value );
        }
    }
}
