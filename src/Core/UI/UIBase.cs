using System;
using UniRx;
using UnityEngine;
using LansaNo.App.Manager;

namespace LansaNo.Core.UI
{
    /// <summary>
    /// ポップアップ基底. UIManager.Show opens it with a PopupParam; Close hides it.
    /// </summary>
    public class UIBase : MonoBehaviour
    {
        protected PopupParam _PopupParam;
        private bool _IsOpen;
        private Subject<Unit> _StreamOpen = new Subject<Unit>();
        private Subject<Unit> _StreamClose = new Subject<Unit>();

        /// <summary>
        /// Emits on every open. A subscriber added while the popup is open (for example in Start,
        /// which runs after the first open) gets that open at once.
        /// </summary>
        public IObservable<Unit> OnOpen()
        {
            return Observable.Create<Unit>(observer =>
            {
                if (_IsOpen)
                {
                    observer.OnNext(Unit.Default);
                }
                return _StreamOpen.Subscribe(observer);
            });
        }

        public IObservable<Unit> OnClose() => _StreamClose;

        public void Open(PopupParam param)
        {
            _PopupParam = param;
            _IsOpen = true;
            gameObject.SetActive(true);
            _StreamOpen.OnNext(Unit.Default);
        }

        /// <summary>
        /// 閉じる. Hides the popup, emits OnClose, then runs the param's close callback.
        /// </summary>
        public void Close()
        {
            _IsOpen = false;
            gameObject.SetActive(false);
            _StreamClose.OnNext(Unit.Default);
            _PopupParam?.InvokeClose();
        }

        /// <summary>
        /// 決定ボタン (scene wiring): closes, then runs the param's decide callback.
        /// </summary>
        public void Decide()
        {
            Close();
            _PopupParam?.InvokeDecide();
        }

        /// <summary>
        /// キャンセルボタン (scene wiring): closes, then runs the param's cancel callback.
        /// </summary>
        public void Cancel()
        {
            Close();
            _PopupParam?.InvokeCancel();
        }

        public void PlaySeDecide()
        {
            SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
        }
    }
}
