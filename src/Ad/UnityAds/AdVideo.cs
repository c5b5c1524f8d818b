/*
 * Unity Ads rewarded video that only registers itself in Start; its ShowAd body is empty.
 */
using UnityEngine;

namespace LansaNo.Ad.UnityAds
{
    public class AdVideo : Ad.AdVideo
    {
        private const string PlacementId = "rewardedVideo";

        protected override void Start() {
            base.Start();
        }

        protected override void ShowAd()
        {
        }
    }
}
