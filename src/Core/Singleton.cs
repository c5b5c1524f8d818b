using UnityEngine;

namespace LansaNo.Core
{
    /// <summary>
    /// シングルトン. Instance is the live component of type T, found once and cached; it is found
    /// again when the cached one was destroyed, and is null when none exists.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _Instance;

        public static T Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = FindObjectOfType<T>();
                }
                return _Instance;
            }
        }
    }
}
