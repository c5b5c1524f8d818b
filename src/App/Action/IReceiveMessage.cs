/*
 * Deriving from IEventSystemHandler lets event-system dispatch reach OnReceive on any component.
 */
using UnityEngine.EventSystems;

namespace LansaNo.App.Action
{
    /// <summary>
    /// GameObjectExtension.SendEvent で呼ばれるイベント受信.
    /// </summary>
    public interface IReceiveMessage : IEventSystemHandler
    {
        void OnReceive();
    }
}
