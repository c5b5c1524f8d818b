// Stand-in for UnityEngine's Object (Unity engine): name, Unity's null semantics for destroyed
// objects, Destroy (end of frame), Instantiate (see Instantiate.cs), DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class Object
    {
        internal bool _destroyed;
        internal string _name = "";

        public string name
        {
            get => this is Component c && c._gameObject is GameObject g ? g._name : _name;
            set { if (this is Component c && c._gameObject is GameObject g) g._name = value; else _name = value; }
        }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o._destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool la = a, lb = b;
            if (!la || !lb) return !la && !lb;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => (other == null || other is Object) && this == other as Object;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>Destroys the object at the end of the current frame (the next EngineLoop.Step's end when called between frames).</summary>
        public static void Destroy(Object obj) => EngineLoop.QueueDestroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?._gameObject;
            if (ReferenceEquals(g, null)) return;
            // A child object's root is moved to the DontDestroyOnLoad scene here, whereas Unity
            // applies DontDestroyOnLoad only to root GameObjects (or components on them) and logs
            // a warning for any other object.
            g.transform.root.gameObject._scene = SceneManager.DontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (var g in EngineLoop.Objects)
            {
                if (g._destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) return g;
                foreach (var c in g._components)
                    if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
    }
}
