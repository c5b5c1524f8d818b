/*
 * Transform and GameObject helpers: one changes only the world Z, and the other switches every
 * direct child on or off.
 */
using UnityEngine;

namespace LansaNo.Core
{
    public static class Extensions
    {
        public static void SetPositionZ(this Transform self, float z)
        {
            var pos = self.position;
            pos.z = z;
            self.position = pos;
        }

        /// <summary>
        /// 子オブジェクトを全て表示/非表示.
        /// </summary>
        public static void SetActiveChild(this GameObject self, bool active)
        {
            // Direct children only; grandchildren keep their own active flags.
            foreach (Transform child in self.transform)
            {
                child.gameObject.SetActive(active);
            }
        }
    }
}
