using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.Data
{
    /// <summary>
    /// ステージの並び (an asset the scene sets).
    /// </summary>
    public class DataStage : ScriptableObject
    {
        public List<OrderData> Order = new List<OrderData>();

        [Serializable]
        public class OrderData
        {
            public int StageNo;
            public LansaNo.App.Scene.Stage.Level Level;
            /// <summary>
            /// Number of the stage within its level.
            /// </summary>
            public int LevelNo;
        }
    }
}
