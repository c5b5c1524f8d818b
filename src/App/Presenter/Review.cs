/*
 * Review request popup; its only behaviour is closing when the close button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core.UI;
using UniRx;

namespace LansaNo.App.Presenter
{
    /// <summary>
    /// レビューのお願い.
    /// </summary>
    public class Review : UIBase
    {
        [SerializeField] private Button _BtnClose = null;

        void Start ()
        {
            _BtnClose.OnClickAsObservable().Subscribe(_ => Close());
        }
    }
}
