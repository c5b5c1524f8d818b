using UnityEngine;

namespace LansaNo.Utility
{
    /// <summary>
    /// 画面サイズ. Scales against the reference layout of 750 x 1334 (portrait 16:9).
    /// </summary>
    public static class ScreenUtility
    {
        private const float RefWidth = 750f;
        private const float RefHeight = 1334f;

        /// <summary>
        /// Taller than 16:9 (notched phones).
        /// </summary>
        public static bool IsVerticallyLong()
        {
            return (float)Screen.height / Screen.width > RefHeight / RefWidth + 0.01f;
        }

        /// <summary>
        /// Pixels kept free at the bottom for the home indicator (68 at the reference width).
        /// </summary>
        public static float SafeAreaMarginFooter => 68f * Screen.width / RefWidth;

        /// <summary>
        /// 3:2 screens such as the iPhone 4 (640 x 960).
        /// </summary>
        public static bool IsIphone4()
        {
            return (float)Screen.height / Screen.width <= 1.5f;
        }

        public static int ScalingWidth(int value)
        {
            return Mathf.RoundToInt(value * Screen.width / RefWidth);
        }

        public static int ScalingHeight(int value)
        {
            return Mathf.RoundToInt(value * Screen.height / RefHeight);
        }

        /// <summary>
        /// Pixels per point; the reference width is 375 points at 2x.
        /// </summary>
        public static float GetDensity()
        {
            return Screen.width / (RefWidth / 2f);
        }
    }
}
