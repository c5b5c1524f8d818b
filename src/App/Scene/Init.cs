/*
 * Boots the app. Awake turns off Unity logging, and Start initialises the analytics SDKs and then
 * routes the player. On the first launch it sends first-time and retention events and opens the
 * first EASY stage. Otherwise it opens Top.
 */
namespace LansaNo.App.Scene
{
    using Data;
    using IgaworksUnityAOS;
    using Manager;
    using System;
    using UnityEngine;

    public class Init : MonoBehaviour
    {
        private void Awake()
        {
            // Turns off output through Unity's default logger for the whole app, including the
            // Debug.Log calls in other scenes.
            Debug.unityLogger.logEnabled = false;
        }

        private void Start()
        {
            SetupSdk();
            // IsOpning is false only until the first launch. It is set and saved before any scene
            // change, so later launches go to Top.
            if (!SaveManager.Instance.Config.IsOpning)
            {
                SaveManager.Instance.Config.IsOpning = true;
                SaveManager.Instance?.Save();
                Sdk.Adbrix.FirstTimeExperience("0-000-0");
                Sdk.Adbrix.Retention("0-000-0");
                DataStage dataStage = DataStageManager.Instance._DataStage;
                // Takes the first EASY entry in the stage order as the starting stage.
                int stageNo = dataStage.Order.Find(delegate (DataStage.OrderData x) {
                    return x.Level.Equals(Stage.Level.EASY);
                }).StageNo;
                Sdk.Adbrix.FirstTimeExperience(Sdk.Adbrix.Type.Select, Stage.Level.EASY, 1);
                Sdk.Adbrix.Retention(Sdk.Adbrix.Type.Select, Stage.Level.EASY, 1);
                // The scene name is built from the stage number; for example, StageNo 3 gives
                // "Stage3".
                SceneManager.Instance?.Change($"Stage{stageNo}", true);
            }
            else
            {
                SceneManager.Instance?.Change("Top", true);
            }
        }

        /// <summary>
        /// Called at the top of Start so that the SDKs are started before any Adbrix event is sent.
        /// </summary>
        private void SetupSdk()
        {
            IgaworksUnityPluginAOS.InitPlugin();
            IgaworksUnityPluginAOS.Common.startApplication();
            IgaworksUnityPluginAOS.Common.startSession();
            Tenjin tenjin = Tenjin.getInstance("YOUR_TENJIN_API_KEY");
            tenjin.Connect();
        }
    }
}
