// Stand-in for the Igaworks/Adbrix analytics plugin (namespace IgaworksUnityAOS): records each
// call in IgaworksUnityPluginAOS.Calls, e.g. "InitPlugin", "Adbrix.retention 3-001-0".
using System.Collections.Generic;

namespace IgaworksUnityAOS
{
    /// <summary>
    /// Calls only get recorded here; the real plugin forwards them to its Android SDK.
    /// </summary>
    public static class IgaworksUnityPluginAOS
    {
        public static readonly List<string> Calls = new List<string>();

        public static void InitPlugin() => Calls.Add("InitPlugin");

        public static class Common
        {
            public static void startApplication() => Calls.Add("Common.startApplication");
            public static void startSession() => Calls.Add("Common.startSession");
        }

        public static class Adbrix
        {
            public static void firstTimeExperience(string name) => Calls.Add("Adbrix.firstTimeExperience " + name);
            public static void retention(string name) => Calls.Add("Adbrix.retention " + name);
        }
    }
}
