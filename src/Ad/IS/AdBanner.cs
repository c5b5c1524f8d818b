using LansaNo.Utility;
using UnityEngine;

namespace LansaNo.Ad.IS
{
    public class AdBanner : Ad.AdBanner
    {
        private const string AndroidBridge = "com.ironsource.unity.androidbridge.AndroidBridge";

        protected override void LoadAd(bool isSetup)
        {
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

            // A new handler is added on every LoadAd call, so handlers accumulate across loads.
            IronSourceEvents.onBannerAdLoadedEvent += () =>
            {
                oCurrentActivity.Call("runOnUiThread", new AndroidJavaRunnable( () =>
                    {
                        // Resets the vertical translation to zero, undoing any shift the rectangle
                        // applied to the shared layout.
                        bridge?.Get<AndroidJavaObject>("mLinearLayout")?.Call("setTranslationY", 0.0f);
                    })
                );
            };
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
