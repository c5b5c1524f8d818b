using UnityEngine;

namespace LansaNo.Data
{
    /// <summary>
    /// ボーナス画面の設定.
    /// </summary>
    public class DataBonus : ScriptableObject
    {
        /// <summary>
        /// Tickets placed on the first visit.
        /// </summary>
        public int FirstSetNum;
        public float IntervalGenerateSec;
        public float IntervalGenerateFeverSec;
        /// <summary>
        /// Normal tickets exchanged for one gold ticket.
        /// </summary>
        public int ExchangeNormalToGoldNum;
        /// <summary>
        /// Length of a fever started by a rewarded video.
        /// </summary>
        public float FeverSec;
    }
}
