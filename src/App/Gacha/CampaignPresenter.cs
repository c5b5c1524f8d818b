/*
 * Campaign popup. Start subscribes its close button once, so each click closes it through UIBase.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core.UI;
using UniRx;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// キャンペーンのお知らせ.
    /// </summary>
    public class CampaignPresenter : UIBase
    {
        [SerializeField] private Button _BtnClose = null;

        void Start ()
        {
            _BtnClose.OnClickAsObservable().Subscribe(_ => Close());
        }
    }
}
