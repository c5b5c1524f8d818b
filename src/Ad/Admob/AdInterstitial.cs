/*
 * Admob interstitial: it registers through the base Start and then calls Load; both Load and
 * ShowAd return at once.
 */
using UnityEngine;

namespace LansaNo.Ad.Admob
{
    public class AdInterstitial : Ad.AdInterstitial
    {
        protected override void Start() {
            base.Start();

            Load();
        }

        private static void Load() {
          return;
        }

        protected override void ShowAd() {
            return;
        }
    }
}
