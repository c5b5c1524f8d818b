/*
 * Builds the stage-select grid for the level stored in the static LevelType, which ChangeLevel
 * sets before the scene is used. Stages of that level are laid out three per row. The content
 * height is then sized to fit the rows, and the "coming" image is moved below the last row.
 */
namespace LansaNo.App.Scene
{
    using Manager;
    using Presenter;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class Select : Base
    {
        [SerializeField]
        private GameObject _PrefabItem;
        private Vector2 GridSpace = new Vector2(60f, 108f);
        [SerializeField]
        private RectTransform _Content;
        [SerializeField]
        private Text _TextStageType;
        [SerializeField]
        private Image _ComingImage;
        private const float ComingSpaceY = 90f;

        private void Start()
        {
            _TextStageType.text = $"{LevelType}";
            List<Data.DataStage.OrderData> stageList = DataStageManager.Instance._DataStage.Order.FindAll(delegate (Data.DataStage.OrderData x) {
                return x.Level.Equals(LevelType);
            });
            Vector2 itemSize = _PrefabItem.GetComponent<RectTransform>().sizeDelta;
            for (int i = 0; i < stageList.Count; i++)
            {
                int stageNo = stageList[i].StageNo;
                StageSelectItem item = Instantiate(_PrefabItem, _Content).GetComponent<StageSelectItem>();
                item.Set(i, stageNo, LevelType);
                RectTransform rt = item.GetComponent<RectTransform>();
                // Column i % 3 maps to left, centre or right, one item width plus 60 apart. With
                // an item width of 200, the x positions are -260, 0 and 260.
                float posX = (i % 3) == 0 ? -(itemSize.x + GridSpace.x) : ((i % 3) == 1 ? 0f : (itemSize.x + GridSpace.x));
                // Rows are i / 3 using integer division. With an item height of 150, i=4 is in row
                // 1, so y = 75 + 1 × 258 = 333, placed at -333.
                float posY = (itemSize.y / 2f) + (Mathf.FloorToInt(i / 3) * (GridSpace.y + itemSize.y));
                rt.anchoredPosition = new Vector2(posX, -posY);
            }
            // Row count rounds up; for example, 7 stages give 3 rows with 2 gaps. With no stages,
            // both counts are 0.
            int count = Mathf.CeilToInt(stageList.Count / 3f);
            int gapCount = count > 0 ? count - 1 : 0;
            // The content height is rows × item height, plus gaps × 108, plus the coming image's
            // height, plus the 90 spacing.
            _Content.sizeDelta = new Vector2(0f, (itemSize.y * count) + (GridSpace.y * gapCount) + _ComingImage.rectTransform.sizeDelta.y + ComingSpaceY);
            Vector2 v = _ComingImage.rectTransform.anchoredPosition;
            // Shifts the coming image down by the grid height plus 90 from its authored position.
            v.y -= ((itemSize.y * count) + (GridSpace.y * gapCount)) + ComingSpaceY;
            _ComingImage.rectTransform.anchoredPosition = v;
            SoundManager.Instance?.PlayBgm(SoundManager.Bgm.Menu);
        }

        /// <summary>
        /// Static, so the chosen level survives scene loads. Before any ChangeLevel call, it holds
        /// the enum's default value.
        /// </summary>
        public static Stage.Level LevelType { get; private set; }

        public static void ChangeLevel(Stage.Level level)
        {
            LevelType = level;
        }
    }
}
