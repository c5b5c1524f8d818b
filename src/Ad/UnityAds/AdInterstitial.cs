/*
 * Unity Ads interstitial that only registers itself in Start; its ShowAd body is empty.
 */
using UnityEngine;

namespace LansaNo.Ad.UnityAds
{
    public class AdInterstitial : Ad.AdInterstitial
    {
        private const string PlacementId = "video";

        protected override void Start() {
            base.Start();
        }
        
        protected override void ShowAd()
        {
        }
    }
}
