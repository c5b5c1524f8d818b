using UnityEngine;

namespace LansaNo.Utility
{
    /// <summary>
    /// Keeps its GameObject across scene loads.
    /// </summary>
    public class DontDestroy : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
