/*
 * Login bonus popup: when it opens, it reads the Data parameter, shows the login count and lists
 * every bonus, and its button closes it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core.UI;
using LansaNo.App.Network.Api;
using UniRx;

namespace LansaNo.App.Presenter
{
    /// <summary>
    /// ログインボーナス.
    /// </summary>
    public class LoginBonusPresenter : UIBase
    {
        //  引数クラス.
        public class Data
        {
            public int Count { get; set; }
            public List<LoginBonusItem> ItemList { get; set; }
        }

        //  ログイン日数.
        [SerializeField] private Text _TextCount = null;

        //  ボーナス一覧 (日数と景品名).
        [SerializeField] private Text _TextList = null;
        [SerializeField] private Button _BtnClose = null;

        void Start ()
        {
            OnOpen().
                Subscribe(_ =>
            {
                _TextCount.text = $"{_PopupParam.GetParam<Data>().Count}";
                // Each item becomes one line "day: name", so day 3 named Coin gives "3: Coin"; a
                // null ItemList throws here.
                _TextList.text = string.Join("\n", _PopupParam.GetParam<Data>().ItemList.Select(x => $"{x.day}: {x.name}"));
            });

            _BtnClose.OnClickAsObservable().Subscribe(_ => Close());
        }
    }
}
