// Stand-in for UnityEngine.SceneManagement (Unity engine): Scene and SceneManager.LoadScene, loading
// synchronously: the host builds the new scene's objects in the sceneLoaded handler.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly int _handle;
        readonly string _name;
        internal Scene(int handle, string name) { _handle = handle; _name = name; }
        public string name => _name;
        public bool IsValid() => _handle != 0;
        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;
        public static bool operator !=(Scene a, Scene b) => a._handle != b._handle;
        public override bool Equals(object o) => o is Scene s && s._handle == _handle;
        public override int GetHashCode() => _handle;
    }

    public class SceneManager
    {
        internal static readonly Scene DontDestroyScene = new Scene(-1, "DontDestroyOnLoad");
        static Scene _active, _building;
        static int _next;

        /// <summary>Raised synchronously by LoadScene; GameObjects created in the handler belong to the loaded scene.</summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() => Reset();

        internal static Scene CreationScene => _building.IsValid() ? _building : _active;

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        /// <summary>Single: destroys now the objects of the loaded scenes (not DontDestroyOnLoad ones) and activates the new scene.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var scene = new Scene(++_next, sceneName);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in EngineLoop.Objects.ToArray())
                    if (!g._destroyed && g._transform._parent is null && g._scene != DontDestroyScene) EngineLoop.DestroyNow(g);
                _active = scene;
            }
            var outer = _building;
            _building = scene;
            try { sceneLoaded?.Invoke(scene, mode); }
            finally { _building = outer; }
        }

        internal static void Reset()
        {
            _active = new Scene(++_next, "Untitled");
            _building = default;
            sceneLoaded = null;
        }
    }
}
