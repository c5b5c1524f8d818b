/*
 * Admob banner whose load, show and hide steps all return at once, so only AdBase's slot and flag
 * logic takes effect.
 */
namespace LansaNo.Ad.Admob
{
    public class AdBanner : Ad.AdBanner
    {
        protected override void LoadAd(bool isSetup) {
            return;
        }
    
        protected override void ShowAd() {
            return;
        }

        protected override void HideAd() {
            return;
        }

        protected override void PostHideAd() => HideAd();
   }
}
