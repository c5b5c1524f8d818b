/*
 * Shows one gacha result. Each time it opens, it reads the CapsuleItem passed in the popup
 * parameters and shows its name and sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core.UI;
using LansaNo.App.Network.Api;
using UniRx;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// ガチャ結果.
    /// </summary>
    public class GachaResultPopup : UIBase
    {
        [SerializeField] private Text _TextName = null;
        [SerializeField] private Image _Item = null;
        [SerializeField] private Button _BtnClose = null;

        void Start ()
        {
            OnOpen().
                Subscribe(_ =>
            {
                var capsule = _PopupParam.GetParam<CapsuleItem>();

                _TextName.text = capsule.name;
                // A capsule whose prefab did not load has no Item, so the image sprite is set to
                // null.
                _Item.sprite = capsule.Item?.Sprite;
            });

            _BtnClose.OnClickAsObservable().Subscribe(_ => Close());
        }
    }
}
