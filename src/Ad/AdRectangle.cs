/*
 * Rectangle counterpart of the banner front: it uses the same registration and forwarding, with a
 * 300 by 250 size. When ScreenUtility.IsIphone4() holds, each of Show, Hide and Load returns
 * early, so that device never reaches the AdBase calls.
 */
using LansaNo.Utility;
using UnityEngine;

namespace LansaNo.Ad
{
    public abstract class AdRectangle : AdBase
    {
        private static AdBase _Instance;

        protected override void SetInstance(AdBase instance) => _Instance = instance;

        public static void Show() {
            if (ScreenUtility.IsIphone4()) return;
            _Instance?.ShowBase();
        }

        public static void Hide() {
            if (ScreenUtility.IsIphone4()) return;
            _Instance?.HideBase();
        }

        public static void Load() {
            if (ScreenUtility.IsIphone4()) return;
            _Instance?.LoadBase();
        }
        /// <summary>
        /// テクスチャを作る
        /// </summary>
        protected override void CreateTexture() => CreateTexture(300, 250, h => {
            // With h of 250 on a 2000-high long screen and a margin of 60, the function returns
            // 1690; on other screens the margin is 0.
            int margin = ScreenUtility.IsVerticallyLong() ? (int)ScreenUtility.SafeAreaMarginFooter : 0;
            return Screen.height - h - margin;
        });

    }
    
}
