// Stand-in for UnityEngine.Events (Unity engine): the UnityAction delegates and UnityEvent with
// runtime listeners only (persistent inspector calls are the host's part: it adds listeners).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [System.Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> _Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => _Calls.Add(call);
        public void RemoveListener(UnityAction call) => _Calls.Remove(call);

        public void Invoke()
        {
            foreach (var call in _Calls.ToArray()) call();
        }
    }

    [System.Serializable]
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _Calls.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in _Calls.ToArray()) call(arg0);
        }
    }
}
