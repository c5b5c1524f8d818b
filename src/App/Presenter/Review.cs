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
        //  ストアのURL.
        [SerializeField] private string _Url = null;
        [SerializeField] private Button _BtnReview = null;
        [SerializeField] private Button _BtnClose = null;

        void Start ()
        {
            _BtnReview.OnClickAsObservable().Subscribe(_ => Application.OpenURL(_Url));

            _BtnClose.OnClickAsObservable().Subscribe(_ => Close());
        }
    }
}
