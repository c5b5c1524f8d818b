namespace LansaNo.App.Scene
{
    using Ad;
    using Manager;
    using Network;
    using System;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;

    /// <summary>
    /// ボーナス. After the network start it signals the ticket board and keeps the fever state:
    /// a fever runs DataBonus.FeverSec from a rewarded video, saved as its end time.
    /// </summary>
    public class Bonus : NetworkBase
    {
        [SerializeField]
        private LansaNo.Data.DataBonus _DataBonus;
        private Subject<Unit> _StreamPrepared = new Subject<Unit>();
        private ReactiveProperty<bool> _StreamFever = new ReactiveProperty<bool>(false);
        private TimerUnit _FeverEnd = new TimerUnit();

        protected override void PreparedScene()
        {
            // A fever started on an earlier visit goes on until its saved end.
            _FeverEnd.Load(SaveManager.Instance.Bonus.BonusTicks);
            this.UpdateAsObservable()
                .Subscribe(_ => _StreamFever.Value = TimeManager.Instance.NowTime < _FeverEnd);
            _StreamPrepared.OnNext(Unit.Default);
        }

        /// <summary>
        /// フィーバー (the fever button): the fever starts when the video's reward comes.
        /// </summary>
        public void Fever()
        {
            AdVideo.Show(() =>
            {
                _FeverEnd = new TimerUnit(TimeManager.Instance.NowTime + _DataBonus.FeverSec);
                SaveManager.Instance.Bonus.BonusTicks = _FeverEnd.Save();
                SaveManager.Instance.Save();
            });
        }

        public IObservable<bool> OnStreamFever() => _StreamFever;

        public IObservable<Unit> OnStreamPrepared() => _StreamPrepared;
    }
}
