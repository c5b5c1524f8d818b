// Stand-in for small UnityEngine services (Unity engine): Debug/ILogger, Application, Screen,
// Resources/TextAsset, LayerMask, Camera, SystemLanguage and the attributes the scripts carry.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Debug
    {
        sealed class Logger : ILogger { public bool logEnabled { get; set; } = true; }

        public static ILogger unityLogger { get; } = new Logger();

        public static void Log(object message) { if (unityLogger.logEnabled) Console.WriteLine(message); }
        public static void LogError(object message) { if (unityLogger.logEnabled) Console.Error.WriteLine("Error: " + message); }
    }

    public enum SystemLanguage { English = 10, Japanese = 22, Unknown = 42 }

    public class Application
    {
        /// <summary>The URLs OpenURL was called with, oldest first (for the host to read).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>EngineLoop.DataPath, created when missing.</summary>
        public static string persistentDataPath => Directory.CreateDirectory(EngineLoop.DataPath).FullName;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>The device the game runs on (Android unless the host sets another).</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static void OpenURL(string url) => OpenedUrls.Add(url);

        internal static void Reset() { OpenedUrls.Clear(); targetFrameRate = -1; platform = RuntimePlatform.Android; }
    }

    public enum RuntimePlatform { Android, IPhonePlayer }

    public class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        /// <summary>Sets the screen size (portrait 1080×1920 by default).</summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public class Resources
    {
        static readonly string[] _extensions = { "", ".txt" };

        /// <summary>A TextAsset read from Resources/&lt;path&gt;.txt beside the program; null when absent.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in _extensions)
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> _layers = new Dictionary<string, int>
        {
            ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5,
        };

        /// <summary>Built-in layer numbers; any other name gets the next free number from 8 on.</summary>
        public static int NameToLayer(string layerName)
        {
            if (!_layers.TryGetValue(layerName, out var layer)) _layers[layerName] = layer = 8 + _layers.Count - 5;
            return layer;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in EngineLoop.Components)
                    if (c is Camera cam && !c._destroyed && c._enabledSent && c._gameObject.tag == "MainCamera") return cam;
                return null;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; }
    }
}
