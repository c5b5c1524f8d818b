/*
 * On a message, writes _Value into the boolean variable component on _Variable; nothing happens if
 * that object has no such component.
 */
using UnityEngine;
using LansaNo.App.Action.Gimmick;

namespace LansaNo.App.Action.Event
{
    public class EventVariableBoolean : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private GameObject _Variable;
        [SerializeField] private bool _Value;

        void IReceiveMessage.OnReceive()
        {
            var variable = _Variable.GetComponent<IVariable<bool>>();
            if( variable == null ) return;
            variable.Set( _Value );
        }
    }
}
