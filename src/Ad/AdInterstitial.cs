/*
 * Keeps the last started interstitial in a static field; Show forwards to its ShowAd and does
 * nothing before any has started.
 */
using UnityEngine;

namespace LansaNo.Ad
{
    public abstract class AdInterstitial : MonoBehaviour
    {
        private static AdInterstitial _Instance;
        
        protected virtual void Start() => _Instance = this;
        
        public static void Show() {
            _Instance?.ShowAd();
        }

        protected abstract void ShowAd();
    }
}
