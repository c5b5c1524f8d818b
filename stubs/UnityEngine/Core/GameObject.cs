// Stand-in for UnityEngine's GameObject (Unity engine): hierarchy activity, tag/layer/scene,
// components (AddComponent honours [RequireComponent]; GetComponent* accept interfaces), FindWithTag.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Scene _scene;
        internal Transform _transform;
        bool _active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            _name = name;
            _scene = SceneManager.CreationScene;
            EngineLoop.Objects.Add(this);
            _transform = Array.IndexOf(components ?? Type.EmptyTypes, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(_transform);
            foreach (var t in components ?? Type.EmptyTypes)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted here, while Unity rejects a tag that is not defined in its tag
        /// manager when it is set or compared.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, while Unity rejects layers outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string tag) => this.tag == tag;

        public Scene scene => transform.root.gameObject._scene;

        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && !_destroyed && (_transform._parent is null || _transform._parent._gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_active == value || _destroyed) return;
            _active = value;
            EngineLoop.Refresh(this);
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
            EngineLoop.Components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) is null) AddComponent(req.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(_transform is RectTransform)) ReplaceTransform(new RectTransform());
                return _transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            EngineLoop.Refresh(c);
            return c;
        }

        void ReplaceTransform(Transform t)
        {
            var old = _transform;
            t._localPosition = old._localPosition; t._localRotation = old._localRotation; t._localScale = old._localScale;
            t._parent = old._parent;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = t;
            t._children.AddRange(old._children);
            foreach (var ch in t._children) ch._parent = t;
            _components[_components.IndexOf(old)] = t;
            EngineLoop.Components[EngineLoop.Components.IndexOf(old)] = t;
            t._gameObject = this; t._awoken = old._awoken; t._enabledSent = old._enabledSent; t._started = old._started;
            old._destroyed = true;
            _transform = t;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components) if (!c._destroyed && c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components) if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in _components) if (!c._destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive, false);
            return list.ToArray();
        }

        bool Collect<T>(List<T> acc, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return false;
            foreach (var c in _components)
                if (!c._destroyed && c is T t) { acc.Add(t); if (firstOnly) return true; }
            foreach (var ch in _transform._children)
                if (ch._gameObject.Collect(acc, includeInactive, firstOnly)) return true;
            return false;
        }

        /// <summary>The first active GameObject with this tag, or null.</summary>
        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined just gives null here, while Unity throws a UnityException
            // for it.
            foreach (var g in EngineLoop.Objects)
                if (!g._destroyed && g.tag == tag && g.activeInHierarchy) return g;
            return null;
        }
    }
}
