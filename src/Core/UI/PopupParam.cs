using UnityEngine.Events;

namespace LansaNo.Core.UI
{
    /// <summary>
    /// ポップアップ引数. One parameter object plus the decide/cancel/close callbacks; the setters
    /// return this so calls can be chained.
    /// </summary>
    public class PopupParam
    {
        private object _Param;
        private UnityAction _Decide;
        private UnityAction _Cancel;
        private UnityAction _Close;

        public PopupParam SetParam<T>(T param)
        {
            _Param = param;
            return this;
        }

        /// <summary>
        /// The parameter, or default when none was set or it is of another type.
        /// </summary>
        public T GetParam<T>()
        {
            return _Param is T param ? param : default;
        }

        public PopupParam SetDecide(UnityAction cb)
        {
            _Decide = cb;
            return this;
        }

        public PopupParam SetCancel(UnityAction cb)
        {
            _Cancel = cb;
            return this;
        }

        public PopupParam SetClose(UnityAction cb)
        {
            _Close = cb;
            return this;
        }

        public void InvokeDecide() => _Decide?.Invoke();

        public void InvokeCancel() => _Cancel?.Invoke();

        public void InvokeClose() => _Close?.Invoke();
    }
}
