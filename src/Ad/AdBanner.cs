/*
 * Static front for whichever banner component last registered itself. AdBase.Start stores it
 * through SetInstance, and Show, Hide and Load forward to it. Until one has started, these calls
 * do nothing. CreateTexture passes a 320 by 50 size and a function that gives a y position.
 */
using LansaNo.Utility;
using UnityEngine;

namespace LansaNo.Ad
{
    public abstract class AdBanner : AdBase {

        private static AdBase _Instance;

        protected override void SetInstance(AdBase instance) => _Instance = instance;

        public static void Show() {
            _Instance?.ShowBase();
        }

        public static void Hide() {
            _Instance?.HideBase();
        }

        public static void Load() {
            _Instance?.LoadBase();
        }
        
        /// <summary>
        /// テクスチャを作る
        /// </summary>
        protected override void CreateTexture() => CreateTexture(320, 50, h => {
            // The footer safe-area margin counts only on vertically long screens. For example, a
            // screen height of 2000, h of 50 and margin of 60 give 1890.
            int margin = ScreenUtility.IsVerticallyLong() ? (int)ScreenUtility.SafeAreaMarginFooter : 0;
            return Screen.height - h - margin;
        });

   }

}
