/*
 * IronSource interstitial: it requests an ad when it starts and again after each close, so one is
 * usually ready for the next Show. ShowAd shows the ad only if it is ready; otherwise it requests
 * a load, and that call shows nothing.
 */
using UnityEngine;

namespace LansaNo.Ad.IS
{
    public class AdInterstitial : Ad.AdInterstitial
    {
        protected override void Start()
        {
            base.Start();

            // Each Start adds a further close handler that requests the next interstitial.
            IronSourceEvents.onInterstitialAdClosedEvent += () =>
            {
                Load();
            };
            
            Load();
        }
        
        private static void Load()
        {
            IronSource.Agent.loadInterstitial();
        }

        protected override void ShowAd()
        {
            if (IronSource.Agent.isInterstitialReady())
            {
                IronSource.Agent.showInterstitial();
            }
            else
            {
                // If no ad is ready, this call only starts a load, so the caller must call Show
                // again later.
                Load();
            }
        }
    }
}
