/*
 * A waiting popup that closes itself once the Data passed in its PopupParam has IsReqClose set,
 * which ConnectionManager.EndConnect does.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core.UI;
using UniRx;

namespace LansaNo.App.Presenter
{
    /// <summary>
    /// 通信中ウインドウ.
    /// </summary>
    public class Connection : UIBase
    {

        //  引数クラス.
        public class Data
        {
            public bool IsReqClose{ get; set; } 
        }

        //----------------------------------

        // Use this for initialization
        void Start ()
        {
            OnOpen().
                Subscribe(_ =>
            {
                var data = _PopupParam.GetParam<Data>();

                if( null != data)
                {
                    // ObserveEveryValueChanged polls the flag every frame and Take(1) closes only
                    // once; with no Data, the popup never closes by itself.
                    data.ObserveEveryValueChanged(x => x.IsReqClose)
                        .Where(x => x)
                        .Take(1).
                        Subscribe(__ =>
                        {
                            Close();
                        })
                        .AddTo(this);
                }    
            });
        }
    }
}
