using LansaNo.Utility;
using UnityEngine;

namespace LansaNo.Ad.IS
{
    public class AdBanner : Ad.AdBanner
    {
        private const string AndroidBridge = "com.ironsource.unity.androidbridge.AndroidBridge";

        protected override void LoadAd(bool isSetup)
        {
            // The setup call from Start requests nothing; the banner is requested whenever Load or
            // Show switches to it, since the rectangle may have destroyed the shared banner.
            if (!isSetup) IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);

            // Looks up the ironSource Android bridge so its banner layout can be moved after a
            // load.
            AndroidJavaObject bridge = null;
            using (var androidBridge =
                new AndroidJavaClass(AndroidBridge))
            {
                bridge = androidBridge.CallStatic<AndroidJavaObject>("getInstance");
            }
            
            AndroidJavaClass classPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject oCurrentActivity = classPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            // Each LoadAd adds a handler that removes itself once the next load has finished.
            System.Action onLoaded = null;
            onLoaded = () =>
            {
                IronSourceEvents.onBannerAdLoadedEvent -= onLoaded;
                oCurrentActivity.Call("runOnUiThread", new AndroidJavaRunnable( () =>
                    {
                        // Resets the vertical translation to zero, undoing any shift the rectangle
                        // applied to the shared layout.
                        bridge?.Get<AndroidJavaObject>("mLinearLayout")?.Call("setTranslationY", 0.0f);
                    })
                );
            };
            IronSourceEvents.onBannerAdLoadedEvent += onLoaded;
        }
    
        protected override void ShowAd()
        {
            IronSource.Agent.displayBanner();
        }

        protected override void HideAd()
        {
            IronSource.Agent.hideBanner();
        }

        protected override void ChangeInstance()
        {
            // The banner and the rectangle share one native banner, so switching kinds destroys it
            // first.
            IronSource.Agent.destroyBanner();
        }
    }
}
