/*
 * Carries a loaded scene's name; SceneManager emits one after each scene load.
 */
namespace LansaNo.App.Manager
{
    /// <summary>
    /// シーン遷移通知.
    /// </summary>
    public class SceneParam
    {
        /// <summary>
        /// Set from the loaded scene's name in SceneManager.OnSceneLoaded.
        /// </summary>
        public string Name { get; set; }
    }
}
