/*
 * Static access to the last started rewarded-video component. Show stores a callback and calls
 * ShowAd, and subclasses report back through OpenAd and CloseAd, which pause and resume the BGM.
 * They also call Complete, which fires the stored callback. _StreamLoad carries availability, and
 * OnStream exposes it.
 */
using UniRx;
using LansaNo.App.Manager;
using UnityEngine;
using UnityEngine.Events;

namespace LansaNo.Ad
{
    public abstract class AdVideo : MonoBehaviour 
	{
        private static AdVideo _Instance;
        private UnityAction _CompleteCallback;
        protected ReactiveProperty<bool> _StreamLoad = new ReactiveProperty<bool>();

        protected virtual void Start() => _Instance = this;

        protected void OpenAd() {
            SoundManager.Instance?.PauseBgm();
        }

        protected void CloseAd() {
            SoundManager.Instance?.ResumeBgm();
        }

        protected void Complete() {
            _CompleteCallback?.Invoke();
            // The callback is cleared after it runs, so one Show yields at most one invocation
            // even if Complete fires again.
            _CompleteCallback = null;
        }
        
        /// <summary>
        /// 動画を表示する
        /// </summary>
        public static void Show(UnityAction cb) {
            if (_Instance == null) return;
            _Instance._CompleteCallback = cb;
            _Instance.ShowAd();
        }

        public static System.IObservable<bool> OnStream() {
            // Before any video component has started, this returns null rather than an observable.
            if (_Instance == null) return default;
            return _Instance._StreamLoad;
        }

        protected abstract void ShowAd();
	}
}
