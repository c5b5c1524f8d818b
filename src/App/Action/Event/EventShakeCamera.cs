/*
 * On a message, shakes the main camera with a shake-eased 0.1-unit offset on each axis over 0.1
 * seconds.
 */
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    public class EventShakeCamera : MonoBehaviour, IReceiveMessage
    {
        void IReceiveMessage.OnReceive()
        {
            LeanTween.move( Camera.main.gameObject, Camera.main.transform.position + Vector3.one * 0.1f, 0.1f ).setEaseShake();
        }
    }
}
