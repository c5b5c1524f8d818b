/*
 * On a message, writes _IsDisable into IsDisableControl on the Stage component of the stage-tagged
 * object.
 */
using UnityEngine;
using LansaNo.App.Scene;

namespace LansaNo.App.Action.Event
{
    public class EventSetControl : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private bool _IsDisable;
        
        void IReceiveMessage.OnReceive()
        {
            GameObject.FindWithTag( Tag.Stage ).GetComponent<Stage>().IsDisableControl = _IsDisable;
        }
    }
}
