/*
 * Admob rectangle whose LoadAd, ShowAd and HideAd return immediately whether or not isSetup is
 * set, leaving AdBase's state handling alone.
 */
namespace LansaNo.Ad.Admob
{
    public class AdRectangle : Ad.AdRectangle
    {
        protected override void LoadAd(bool isSetup) {
            if (isSetup) return;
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
