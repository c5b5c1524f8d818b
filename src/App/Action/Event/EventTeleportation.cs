/*
 * On receiving a message, moves _Target to the current world position of _Transform, which is read
 * at call time.
 */
using KoganeUnityLib;
using UnityEngine;
using UnityEngine.EventSystems;


namespace LansaNo.App.Action.Event
{
    public class EventTeleportation : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private GameObject _Target;

        [SerializeField]
        private Transform _Transform;

        private void Start()
        {
        }

        public void OnReceive()
        {
            _Target.transform.position = _Transform.position;
        }
    }
}
