/*
 * Game-machine notice popup, closed through UIBase by its button.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core.UI;
using UniRx;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// ゲーム機獲得のお知らせ.
    /// </summary>
    public class GetGamePresenter : UIBase
    {
        [SerializeField] private Button _BtnClose = null;

        void Start ()
        {
            _BtnClose.OnClickAsObservable().Subscribe(_ => Close());
        }
    }
}
