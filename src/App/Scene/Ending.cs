/*
 * Sets up and plays the ending sequence. Start applies any passed Data to the player and camera,
 * then reveals the scene's children and starts the Top BGM. When the attached PlayableDirector
 * stops, the Review UI is shown, and closing it changes the scene to Top.
 */
namespace LansaNo.App.Scene
{
    using Core;
    using Manager;
    using Presenter;
    using System;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;
    using UnityEngine.Playables;

    public class Ending : Base
    {
        [SerializeField]
        private GameObject _Player;
        [SerializeField]
        private GameObject _Camera;

        protected override void Init()
        {
            // Children stay hidden here and are shown again only at the end of Start, after any
            // Data positions have been applied.
            gameObject.SetActiveChild(false);
        }

        private void Start()
        {
            Action<PlayableDirector> onStopped = delegate (PlayableDirector _) {
                UIManager.Instance?.Show(nameof(Review), null).SetClose(() => SceneManager.Instance.Change(nameof(Top), true));
            };
            PlayableDirector pd = GetComponent<PlayableDirector>();
            pd.stopped += onStopped;
            // Removes the stopped handler when this component is destroyed, so the director no
            // longer calls into it.
            this.OnDestroyAsObservable().Subscribe(delegate (Unit _) {
                pd.stopped -= onStopped;
            });
            // Without a Data parameter, the player and camera keep the positions set up in the
            // scene.
            if (_Param is Data)
            {
                Data data = _Param as Data;
                _Player.transform.position = data.PlayerPos;
                _Camera.transform.position = data.CameraPos;
                _Camera.GetComponent<Camera>().orthographicSize = data.CameraSize;
                // Flags the passed object so that code holding the same Data instance can see that
                // the ending consumed it.
                data.IsPrepared = true;
            }
            gameObject.SetActiveChild(true);
            SoundManager.Instance?.PlayBgm(SoundManager.Bgm.Top);
        }

        public class Data
        {
            public Vector2 PlayerPos { get; set; }

            public Vector3 CameraPos { get; set; }

            public float CameraSize { get; set; }

            public bool IsPrepared { get; set; }
        }
    }
}
