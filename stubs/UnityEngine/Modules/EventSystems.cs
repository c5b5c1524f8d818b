// Stand-in for UnityEngine.EventSystems (Unity UI): handler interfaces, event data and
// ExecuteEvents.Execute, which calls a handler interface on the components of one object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public class BaseEventData
    {
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>Calls functor on each enabled component of the active target that implements T; true when one did.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var handlers = new List<T>();
            foreach (var c in target.GetComponents<Component>())
            {
                if (c is T h && (!(c is Behaviour b) || b.enabled)) handlers.Add(h);
            }
            foreach (var h in handlers) functor(h, eventData);
            return handlers.Count > 0;
        }
    }
}
