// Stand-in for Unity's player loop, Time and Input (Unity engine). EngineLoop is host-only (no Unity API):
// it runs frames, sends Unity's messages by reflection, destroys objects, delivers 2D contacts, resets state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public enum Contact { Enter, Stay, Exit }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<Coroutine> Routines = new List<Coroutine>();
        static readonly List<Object> _destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> _methods = new Dictionary<(Type, string, Type), MethodInfo>();

        /// <summary>Frames stepped since the last Reset.</summary>
        public static int Frame { get; private set; }

        /// <summary>The folder Application.persistentDataPath returns (kept by Reset).</summary>
        public static string DataPath { get; set; } = Path.Combine(Path.GetTempPath(), "LansaNo", "persistentData");

        /// <summary>One frame: Starts, FixedUpdate and body motion, Update, coroutines, LateUpdate, destroys.</summary>
        public static void Step(float deltaTime = 1f / 60)
        {
            Frame++;
            Time.Advance(deltaTime, Frame);
            Input.BeginFrame();
            foreach (var c in Components.ToArray())
            {
                if (c._destroyed || !c._enabledSent || c._started) continue;
                c._started = true;
                if (Send(c, "Start") is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            if (Time.deltaTime > 0)
            {
                // FixedUpdate and body simulation run exactly once per frame using this frame's
                // deltaTime, while Unity runs FixedUpdate zero or more times per frame in steps of
                // fixedDeltaTime.
                Broadcast("FixedUpdate");
                foreach (var c in Components.ToArray())
                    if (c is Rigidbody2D body && !c._destroyed && c._enabledSent) body.Simulate(Time.deltaTime);
            }
            Broadcast("Update");
            foreach (var co in Routines.ToArray())
                if (co._frame != Frame) co.Tick();
            Routines.RemoveAll(co => co._done);
            Broadcast("LateUpdate");
            while (_destroyQueue.Count > 0)
            {
                var o = _destroyQueue[0];
                _destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            Components.RemoveAll(c => c._destroyed);
            Input.EndFrame();
        }

        static void Broadcast(string message)
        {
            foreach (var c in Components.ToArray())
                if (!c._destroyed && c._enabledSent && c._started) Send(c, message);
        }

        /// <summary>Clears every object, scene, coroutine, time, input and recorded call.</summary>
        public static void Reset()
        {
            foreach (var g in Objects) { g._destroyed = true; foreach (var c in g._components) c._destroyed = true; }
            foreach (var co in Routines) co._done = true;
            Objects.Clear(); Components.Clear(); Routines.Clear(); _destroyQueue.Clear();
            Frame = 0;
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            Application.Reset();
            Debug.unityLogger.logEnabled = true;
        }

        /// <summary>Releases mouse button <paramref name="button"/>: Input.GetMouseButtonUp is true during the next frame.</summary>
        public static void MouseUp(int button = 0) => Input.Release(button);

        /// <summary>Sends OnApplicationPause(paused) to the components of active objects.</summary>
        public static void Pause(bool paused)
        {
            foreach (var c in Components.ToArray())
                if (!c._destroyed && c._gameObject.activeInHierarchy) Send(c, "OnApplicationPause", paused);
        }

        /// <summary>OnTriggerEnter2D/OnTriggerExit2D to both objects, each getting the other's collider.</summary>
        public static void Trigger(Collider2D a, Collider2D b, bool enter)
        {
            if (!Touching(a, b)) return;
            var msg = enter ? "OnTriggerEnter2D" : "OnTriggerExit2D";
            SendAll(a._gameObject, msg, b);
            SendAll(b._gameObject, msg, a);
        }

        /// <summary>OnCollisionEnter2D/Stay2D/Exit2D to both objects; contacts[0].normal is normalOnA for a, -normalOnA for b.</summary>
        public static void Collide(Collider2D a, Collider2D b, Vector2 normalOnA, Contact phase)
        {
            if (!Touching(a, b)) return;
            var msg = "OnCollision" + phase + "2D";
            SendAll(a._gameObject, msg, new Collision2D(b, normalOnA));
            SendAll(b._gameObject, msg, new Collision2D(a, -normalOnA));
        }

        /// <summary>OnParticleCollision(GameObject) to both objects, each getting the other.</summary>
        public static void ParticleCollision(GameObject particles, GameObject other)
        {
            if (!particles || !other || !particles.activeInHierarchy || !other.activeInHierarchy) return;
            SendAll(particles, "OnParticleCollision", other);
            SendAll(other, "OnParticleCollision", particles);
        }

        static bool Touching(Collider2D a, Collider2D b) =>
            a && b && a.enabled && b.enabled && a._gameObject.activeInHierarchy && b._gameObject.activeInHierarchy;

        static void SendAll(GameObject g, string message, object arg)
        {
            foreach (var c in g._components.ToArray()) if (!c._destroyed) Send(c, message, arg);
        }

        /// <summary>The message method: no parameters, or (with an argument) one parameter taking it.</summary>
        static MethodInfo Find(Type type, string name, Type arg)
        {
            if (_methods.TryGetValue((type, name, arg), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters() is var ps
                        && (ps.Length == 0 || arg != null && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(arg)));
            return _methods[(type, name, arg)] = m;
        }

        /// <summary>Calls the message if the component declares it; an exception is written to Console.Error and swallowed.</summary>
        internal static object Send(Component c, string message, object arg = null)
        {
            var m = Find(c.GetType(), message, arg?.GetType());
            if (m == null) return null;
            try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e)
            {
                // Unity logs an exception thrown by a message through Debug.LogException, but here
                // it is only written to Console.Error and does not pass through Debug's logger.
                Console.Error.WriteLine($"{message} of {c.GetType().Name} on '{c.name}' threw {e.InnerException}");
                return null;
            }
        }

        /// <summary>Brings the messages of an object and its children up to date with their activity.</summary>
        internal static void Refresh(GameObject g)
        {
            foreach (var c in g._components.ToArray()) Refresh(c);
            foreach (var t in g._transform._children.ToArray()) Refresh(t._gameObject);
        }

        /// <summary>Awake on first activity, then OnEnable/OnDisable when the component's active-and-enabled state changed.</summary>
        internal static void Refresh(Component c)
        {
            if (c._destroyed) return;
            var g = c._gameObject;
            if (!c._awoken && g.activeInHierarchy) { c._awoken = true; Send(c, "Awake"); }
            bool on = !c._destroyed && c._awoken && g.activeInHierarchy && (!(c is Behaviour b) || b._enabled);
            if (on == c._enabledSent) return;
            c._enabledSent = on;
            if (!on && c is MonoBehaviour mb && !g.activeInHierarchy) mb.StopAllCoroutines();
            Send(c, on ? "OnEnable" : "OnDisable");
        }

        internal static void QueueDestroy(Object o)
        {
            if (o && !_destroyQueue.Contains(o)) _destroyQueue.Add(o);
        }

        /// <summary>Destroys now: OnDisable, then OnDestroy (for awoken components), children included.</summary>
        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                var tree = new List<GameObject>();
                Collect(g, tree);
                foreach (var x in tree) foreach (var c in x._components.ToArray()) Disable(c);
                foreach (var x in tree) foreach (var c in x._components.ToArray()) Kill(c);
                foreach (var x in tree) x._destroyed = true;
                g._transform._parent?._children.Remove(g._transform);
                Objects.RemoveAll(x => x._destroyed);
            }
            else if (o is Component c)
            {
                // Unity also refuses this with an error, but it logs that error through its own
                // log rather than writing it to Console.Error.
                if (c is Transform) { Console.Error.WriteLine("Destroying the Transform component is not allowed."); return; }
                Disable(c);
                Kill(c);
                c._gameObject._components.Remove(c);
            }
            else o._destroyed = true;
        }

        static void Collect(GameObject g, List<GameObject> acc)
        {
            acc.Add(g);
            foreach (var t in g._transform._children) Collect(t._gameObject, acc);
        }

        static void Disable(Component c)
        {
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (!c._enabledSent) return;
            c._enabledSent = false;
            Send(c, "OnDisable");
        }

        static void Kill(Component c)
        {
            if (c._destroyed) return;
            if (c._awoken) Send(c, "OnDestroy");
            c._destroyed = true;
        }
    }

    public class Time
    {
        public static float deltaTime { get; private set; }
        /// <summary>This frame's deltaTime: FixedUpdate runs once per frame here.</summary>
        public static float fixedDeltaTime { get; private set; } = 0.02f;
        public static float time { get; private set; }
        /// <summary>
        /// Unity reads a real clock for this value, but here it only sums the unscaled dt passed to
        /// each Step, so wall time never affects it.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt, int frame)
        {
            // No upper bound is applied, so Step(1f) gives a deltaTime of 1, while Unity caps a
            // frame's deltaTime at Time.maximumDeltaTime.
            deltaTime = fixedDeltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
            frameCount = frame;
        }

        internal static void Reset()
        {
            deltaTime = time = realtimeSinceStartup = 0;
            fixedDeltaTime = 0.02f; timeScale = 1f; frameCount = 0;
        }
    }

    public class Input
    {
        static readonly HashSet<int> _released = new HashSet<int>(), _releasing = new HashSet<int>();

        public static bool GetMouseButtonUp(int button) => _releasing.Contains(button);

        internal static void Release(int button) => _released.Add(button);
        internal static void BeginFrame() { _releasing.UnionWith(_released); _released.Clear(); }
        internal static void EndFrame() => _releasing.Clear();
        internal static void Reset() { _released.Clear(); _releasing.Clear(); }
    }
}
