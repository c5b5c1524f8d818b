/*
 * A popup that shows the message for the ApiResult passed in its PopupParam, worded by
 * NetworkStatus.Text; ConnectionManager opens it with retry and cancel actions.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core.UI;
using LansaNo.App.Network;
using UniRx;

namespace LansaNo.App.Presenter
{
    /// <summary>
    /// 通信エラーウインドウ.
    /// </summary>
    public class Error : UIBase
    {

        //  見出し.
        [SerializeField] private Text _TextMessage = null;

        //---------------------------------

        // Use this for initialization
        void Start ()
        {
            OnOpen().
                Subscribe(_ =>
            {
                var result = _PopupParam.GetParam<ApiResult>();

                //  メッセージ.
                _TextMessage.text = NetworkStatus.Text(result);
            });
        }

    }
}
