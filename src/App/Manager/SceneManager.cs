using System;
using UniRx;
using UnityEngine.SceneManagement;

namespace LansaNo.App.Manager
{
    /// <summary>
    /// シーン管理. Change loads a scene and keeps its parameter for the new scene's Base.
    /// </summary>
    public class SceneManager : LansaNo.Core.Singleton<SceneManager>
    {
        private Subject<SceneParam> _StreamChange = new Subject<SceneParam>();

        /// <summary>
        /// The parameter of the last Change; the scene's Base reads it on Awake.
        /// </summary>
        public object Param { get; private set; }

        private void Awake()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnDestroy()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
        {
            _StreamChange.OnNext(new SceneParam { Name = scene.name });
        }

        /// <summary>
        /// isAnimation asks for a fade; there is no fade screen here.
        /// </summary>
        public void Change(string sceneName, bool isAnimation = false, object param = null)
        {
            Param = param;
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        }

        /// <summary>
        /// Loads the current scene again with the same parameter.
        /// </summary>
        public void Reload()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Emits after each scene load.
        /// </summary>
        public IObservable<SceneParam> OnChangeScene() => _StreamChange;
    }
}
