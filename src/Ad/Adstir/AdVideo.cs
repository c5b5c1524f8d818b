/*
 * Adstir rewarded-video subclass: it registers itself only through the base Start. ShowAd returns
 * without playing anything, and Load has an empty body.
 */
using UnityEngine;

namespace LansaNo.Ad.Adstir
{
    public class AdVideo : Ad.AdVideo
    {
        private const int Spot = 1;

        private const string MediaUserId = "";

        private bool _IsCompleted;
        
        protected override void Start() {
            base.Start();
        }
        
        
        protected override void ShowAd()
        {
            return;
        }
        
        private void Load()
        {
        }

    }
}
