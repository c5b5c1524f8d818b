/*
 * On a message, tweens the float variable on _Variable from its current value to _Target over
 * _Time seconds, writing every step back, then sends the event to _GameObject when done.
 */
using UnityEngine;
using LansaNo.App.Action.Gimmick;

namespace LansaNo.App.Action.Event
{
    public class EventVariableMoveFloat : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private GameObject _GameObject;
        [SerializeField] private GameObject _Variable;
        [SerializeField] private float _Target;
        [SerializeField] private float _Time;

        /// <summary>
        /// Id of the latest tween, -1 until one starts; OnDisable cancels it so the variable stops
        /// changing.
        /// </summary>
        private int _Id = -1;

        void IReceiveMessage.OnReceive()
        {
            var variable = _Variable.GetComponent<IVariable<float>>();
            _Id = LeanTween.value( variable.Get(), _Target, _Time )
                .setOnUpdate( x => variable.Set( x ) )
                .setOnComplete( () => _GameObject?.SendEvent() ).uniqueId;
        }

        private void OnDisable()
        {
            if( _Id >= 0 ) LeanTween.cancel( _Id );
        }
    }
}
