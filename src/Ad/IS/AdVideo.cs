/*
 * IronSource rewarded video: it wires SDK events into the base class. A reward calls Complete,
 * availability changes feed _StreamLoad for OnStream, and open and close pause and resume the BGM.
 */
using UnityEngine;

namespace LansaNo.Ad.IS
{
    public class AdVideo : Ad.AdVideo
    {
        protected override void Start()
        {
            base.Start();
            
            IronSourceEvents.onRewardedVideoAdRewardedEvent += placement => Complete();

            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += available => _StreamLoad.Value = available;
            
            IronSourceEvents.onRewardedVideoAdOpenedEvent += () => OpenAd();
            IronSourceEvents.onRewardedVideoAdClosedEvent += () => CloseAd();
        }

        protected override void ShowAd()
        {
            // When no video is available nothing is shown, and the callback stored by Show stays
            // pending until some later reward.
            if (IronSource.Agent.isRewardedVideoAvailable())
            {
                IronSource.Agent.showRewardedVideo();
            }
        }
    }
}
