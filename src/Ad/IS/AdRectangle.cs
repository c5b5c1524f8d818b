/*
 * IronSource rectangle: it uses the agent's banner calls with the RECTANGLE_BANNER size at the
 * bottom position. On each non-setup load it queues a one-time handler; once the load finishes,
 * that handler runs on the Android UI thread and shifts the bridge's layout vertically by Offset
 * times the screen density. ChangeInstance destroys the agent's current banner when the slot moves
 * here, so the request in LoadAd starts from nothing.
 */
using LansaNo.Utility;
using UnityEngine;

namespace LansaNo.Ad.IS
{
    public class AdRectangle : Ad.AdRectangle
    {
        private const string AndroidBridge = "com.ironsource.unity.androidbridge.AndroidBridge";

        /// <summary>
        /// The offset is scaled by density in the handler. For example, a density of 3 gives a
        /// translation of -30.
        /// </summary>
        private const float Offset = -10.0f;

        protected override void Start() {
            base.Start();
        }

        protected override void LoadAd(bool isSetup)
        {
            // The setup load from Start requests nothing; the rectangle is requested only when
            // Load or Show moves the slot to it.
            if (isSetup) return;
            
            IronSource.Agent.loadBanner(IronSourceBannerSize.RECTANGLE_BANNER, IronSourceBannerPosition.BOTTOM);

            // Density is read here, at load time, and the handler's closure keeps it.
            var density = ScreenUtility.GetDensity();
            
            AndroidJavaObject bridge = null;
            using (var androidBridge =
                new AndroidJavaClass(AndroidBridge))
            {
                bridge = androidBridge.CallStatic<AndroidJavaObject>("getInstance");
            }
            
            AndroidJavaClass classPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject oCurrentActivity = classPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            // Adds a handler on every non-setup load; it removes itself once that load has
            // finished, so a later banner load is not shifted.
            System.Action onLoaded = null;
            onLoaded = () =>
            {
                 IronSourceEvents.onBannerAdLoadedEvent -= onLoaded;
                 oCurrentActivity.Call("runOnUiThread", new AndroidJavaRunnable( () =>
                     {
                         bridge?.Get<AndroidJavaObject>("mLinearLayout")?.Call("setTranslationY", Offset * density);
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

        /// <summary>
        /// This runs before LoadAd(false) in AdBase, so the earlier banner is gone before the
        /// rectangle-sized one is requested.
        /// </summary>
        protected override void ChangeInstance()
        {
            IronSource.Agent.destroyBanner();
        }
    }
}
