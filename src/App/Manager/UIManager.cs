using UnityEngine;
using LansaNo.Core;
using LansaNo.Core.UI;

namespace LansaNo.App.Manager
{
    /// <summary>
    /// UI管理. Opens the popups placed under it by their type name.
    /// </summary>
    public class UIManager : LansaNo.Core.Singleton<UIManager>
    {
        /// <summary>
        /// Opens the child popup whose type is named name (inactive ones too) with param, a new
        /// one when null; returns that param, so callbacks set on it later still run.
        /// </summary>
        public PopupParam Show(string name, PopupParam param)
        {
            param = param ?? new PopupParam();
            foreach (var ui in GetComponentsInChildren<UIBase>(true))
            {
                if (ui.GetType().Name == name)
                {
                    ui.Open(param);
                    break;
                }
            }
            return param;
        }

        /// <summary>
        /// クリア画面: shows the children of the object tagged GameClear/Root.
        /// </summary>
        public void ShowGameClear(LansaNo.App.Action.Player.Player player)
        {
            GameObject.FindWithTag(Tag.GameClear.Root).SetActiveChild(true);
            GameController.Instance?.SetStatus(GameStatus.GameClear);
        }

        /// <summary>
        /// ゲームオーバー画面: shows the children of the object tagged GameOver/Root.
        /// </summary>
        public void ShowGameOver(LansaNo.App.Action.Player.Player player)
        {
            GameObject.FindWithTag(Tag.GameOver.Root).SetActiveChild(true);
            GameController.Instance?.SetStatus(GameStatus.GameOver);
        }
    }
}
