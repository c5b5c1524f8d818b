/*
 * First-visit guide popup, closed through UIBase whenever its button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core.UI;
using UniRx;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// 初回訪問の案内.
    /// </summary>
    public class FirstVisitedPresenter : UIBase
    {
        [SerializeField] private Button _BtnClose = null;

        void Start ()
        {
            _BtnClose.OnClickAsObservable().Subscribe(_ => Close());
        }
    }
}
