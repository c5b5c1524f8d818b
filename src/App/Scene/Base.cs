using UnityEngine;
using LansaNo.App.Manager;

namespace LansaNo.App.Scene
{
    /// <summary>
    /// シーン基底. Awake takes the parameter SceneManager.Change was given, then runs Init.
    /// </summary>
    public class Base : MonoBehaviour
    {
        protected object _Param;

        private void Awake()
        {
            _Param = SceneManager.Instance?.Param;
            Init();
        }

        protected virtual void Init()
        {
        }

        /// <summary>
        /// 決定SE.
        /// </summary>
        protected void PlaySe()
        {
            SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
        }
    }
}
