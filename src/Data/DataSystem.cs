using UnityEngine;

namespace LansaNo.Data
{
    /// <summary>
    /// 広告表示の設定.
    /// </summary>
    public class DataSystem : ScriptableObject
    {
        /// <summary>
        /// Ticket pickups between interstitials on the bonus screen.
        /// </summary>
        public int AdInterstitialBonusCount;
        /// <summary>
        /// Game overs between interstitials.
        /// </summary>
        public int AdInterstitialInterval;
    }
}
