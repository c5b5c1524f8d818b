/*
 * When the opening timeline's PlayableDirector stops, marks the opening as seen, saves, and loads
 * the first stage in the DataStage order.
 */
namespace LansaNo.App.Scene
{
    using Data;
    using Manager;
    using System;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;
    using UnityEngine.Playables;

    public class Opening : Base
    {
        [SerializeField]
        private DataStage _DataStage;

        private void Start()
        {
            Action<PlayableDirector> onStopped = delegate (PlayableDirector _) {
                SaveManager.Instance.Config.IsOpning = true;
                SaveManager.Instance.Save();
                // Uses the first entry of the serialized order; for example, StageNo 1 gives the
                // scene "Stage1".
                SceneManager.Instance?.Change($"Stage{_DataStage.Order[0].StageNo}", true);
            };
            PlayableDirector pd = GetComponent<PlayableDirector>();
            pd.stopped += onStopped;
            // Removes the handler when this component is destroyed.
            this.OnDestroyAsObservable().Subscribe(delegate (Unit _) {
                pd.stopped -= onStopped;
            });
        }
    }
}
