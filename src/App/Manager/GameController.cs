using System;
using UniRx;

namespace LansaNo.App.Manager
{
    public enum GameStatus
    {
        Play,
        GameClear,
        GameOver,
    }

    /// <summary>
    /// ゲーム進行. UIManager reports the clear and game-over screens here.
    /// </summary>
    public class GameController : LansaNo.Core.Singleton<GameController>
    {
        private Subject<GameStatus> _StreamStatus = new Subject<GameStatus>();

        public IObservable<GameStatus> StreamStatus => _StreamStatus;

        public void SetStatus(GameStatus status)
        {
            _StreamStatus.OnNext(status);
        }
    }
}
