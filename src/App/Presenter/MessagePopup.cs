/*
 * General message popup. Each time it opens, it reads a PopupParam, shows the title and message,
 * and shows the close and continue buttons as the param asks; close calls Close, and continue runs
 * the param's callback. Both handlers share the param through a local variable, which is set only
 * on open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LansaNo.Core.UI;
using UniRx;

namespace LansaNo.App.Presenter
{
    /// <summary>
    /// メッセージウインドウ.
    /// </summary>
    public class MessagePopup : UIBase
    {
        //  閉じるボタンの表示.
        public enum ShowType
        {
            //  閉じるボタン無し.
            None,
            //  閉じるボタン有り.
            Close,
        }

        //  引数クラス.
        public class PopupParam
        {
            public string Title { get; set; }
            public string Message { get; set; }
            public ShowType ShowType { get; set; }
            public bool IsContinue { get; set; }
            public UnityAction Callback0 { get; set; }
        }

        [SerializeField] private Text _TextTitle = null;
        [SerializeField] private Text _TextMessage = null;
        [SerializeField] private Button _BtnClose = null;
        [SerializeField] private Button _BtnContinue = null;

        /// <summary>
        /// 閉じるボタンだけのメッセージ.
        /// </summary>
        public static PopupParam GetParamOne(string title, string message)
        {
            // IsContinue stays false and Callback0 stays null, so only the close button appears.
            return new PopupParam { Title = title, Message = message, ShowType = ShowType.Close };
        }

        //---------------------------------

        void Start ()
        {
            PopupParam param = null;

            OnOpen().
                Subscribe(_ =>
            {
                param = _PopupParam.GetParam<PopupParam>();

                _TextTitle.text = param.Title;
                _TextMessage.text = param.Message;
                // Only None hides it; every other ShowType shows the close button.
                _BtnClose.gameObject.SetActive(param.ShowType != ShowType.None);
                _BtnContinue.gameObject.SetActive(param.IsContinue);
            });

            _BtnClose.OnClickAsObservable().Subscribe(_ => Close());

            // Before the first open, or with no callback, a click does nothing; continue never
            // closes the popup itself.
            _BtnContinue.OnClickAsObservable().Subscribe(_ => param?.Callback0?.Invoke());
        }
    }
}
