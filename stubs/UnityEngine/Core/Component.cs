// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (Unity engine):
// the component's object, enabled state, and coroutines (run by EngineLoop, see Coroutine.cs).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken, _enabledSent, _started;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?._transform;
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; EngineLoop.Refresh(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine up to its first yield now; the rest runs in later frames after Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (_gameObject is null || !_gameObject.activeInHierarchy)
            {
                // The message goes straight to Console.Error, while Unity reports it as an error
                // through its own log, so Debug log handlers do not see it here.
                Console.Error.WriteLine($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineLoop.Routines.Add(co);
            co.Advance();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (var co in EngineLoop.Routines) if (co._owner == this) co._done = true;
        }
    }
}
