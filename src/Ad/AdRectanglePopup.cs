/*
 * Popup rectangle: it has the same static forwarding and IsIphone4 guard as the plain rectangle.
 * Its position function sits Offset higher, which lifts the popup above the bottom edge.
 */
using LansaNo.Utility;
using UnityEngine;

namespace LansaNo.Ad
{
    public abstract class AdRectanglePopup : AdBase
    {
        /// <summary>
        /// This raw 450 is put through ScreenUtility's scaling before it is used.
        /// </summary>
        protected const int Offset = 450;
        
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
        protected override void CreateTexture() {
            CreateTexture(300, 250, h => {
               // On long screens, Offset is scaled with ScalingWidth and the footer margin is
               // added; on others it is scaled with ScalingHeight. For example, a scaled 500 plus
               // a margin of 60 with h of 250 on a 2000-high screen gives 1190.
               int offset = ScreenUtility.IsVerticallyLong() ? ScreenUtility.ScalingWidth(Offset) + (int)ScreenUtility.SafeAreaMarginFooter : ScreenUtility.ScalingHeight(Offset);
               return Screen.height - h - offset;
            });
        }
    }
}
