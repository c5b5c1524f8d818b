/*
 * Starts the IronSource SDK in Awake for the rewarded video, interstitial and banner units, and
 * passes each application pause or resume on to the SDK.
 */
using UnityEngine;

namespace LansaNo.Ad.IS
{
    public class AdIronSource : MonoBehaviour 
	{
        /// <summary>
        /// 呼び出し
        /// </summary>
        private void Awake()
        {
            IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY", IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.BANNER);
        }
        
        void OnApplicationPause(bool isPaused)
        {
            // The SDK is told of every pause and resume so it can track the app's background
            // state.
            IronSource.Agent.onApplicationPause(isPaused);
        }
    }
}
