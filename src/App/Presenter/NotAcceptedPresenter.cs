/*
 * Notice about prizes not yet received: on open, it shows the expired panel or the still-in-time
 * panel according to the parameter, and it closes on its button.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core.UI;
using UniRx;

namespace LansaNo.App.Presenter
{
    /// <summary>
    /// 未受け取りの景品のお知らせ.
    /// </summary>
    public class NotAcceptedPresenter : UIBase
    {
        public enum ShowType
        {
            //  期限切れ.
            TimeOver,
            //  期限内.
            InTime,
        }

        //  引数クラス.
        public class PopupParam
        {
            public ShowType ShowType { get; set; }
        }

        [SerializeField] private GameObject _TimeOver = null;
        [SerializeField] private GameObject _InTime = null;
        [SerializeField] private Button _BtnClose = null;

        void Start ()
        {
            OnOpen().
                Subscribe(_ =>
            {
                var param = _PopupParam.GetParam<PopupParam>();

                // Both panels are set on every open, so only the one for the current ShowType
                // stays visible, even when the popup is reopened with the other type.
                _TimeOver.SetActive(param.ShowType == ShowType.TimeOver);
                _InTime.SetActive(param.ShowType == ShowType.InTime);
            });

            _BtnClose.OnClickAsObservable().Subscribe(_ => Close());
        }
    }
}
