/*
 * One stage-select button: it shows its position counted from one and loads that stage's scene
 * when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaNo.App.Manager;
using UniRx;

namespace LansaNo.App.Presenter
{
    /// <summary>
    /// ステージ選択の項目.
    /// </summary>
    public class StageSelectItem : MonoBehaviour
    {
        [SerializeField] private Text _TextNo = null;
        [SerializeField] private Button _Button = null;

        /// <summary>
        /// index はレベル内の順番（0から）, 表示はその番号.
        /// </summary>
        public void Set(int index, int stageNo, Scene.Stage.Level level)
        {
            _TextNo.text = $"{index + 1}";

            // stageNo 12 opens scene "Stage12"; the click subscription ends when this item is
            // destroyed.
            _Button.OnClickAsObservable()
                .Subscribe(_ => SceneManager.Instance.Change($"Stage{stageNo}", true))
                .AddTo(this);
        }
    }
}
