/*
 * Float helpers: a comparison within a tolerance, plus checks that replace infinity or NaN with a
 * fallback.
 */
using UnityEngine;
namespace KoganeUnityLib
{
    /// <summary>
    /// float型の拡張クラス
    /// </summary>
    public static class FloatExt
    {
        /// <summary>
        /// 指定した値と比較して等しいかを返す
        /// </summary>
        public static bool SafeEquals(this float self, float obj, float threshold = 0.001f)
        {
            // The boundary is inclusive. With the default threshold, values 0.0005 apart are equal
            // and values 0.002 apart are not. NaN on either side gives false.
            return Mathf.Abs(self - obj) <= threshold;
        }

        /// <summary>
        /// 妥当かを返す
        /// </summary>
        public static bool IsValidated(this float self)
        {
            return !float.IsInfinity(self) && !float.IsNaN(self);
        }

        /// <summary>
        /// 値を返す
        /// 不正な値の場合は指定された値を返す
        /// </summary>
        public static float GetValueOrDefault(this float self, float defaultValue = 0.0f)
        {
            // Finite values, including zero and negatives, are returned unchanged.
            if (float.IsInfinity(self) || float.IsNaN(self))
            {
                return defaultValue;
            }

            return self;
        }
    }
}
