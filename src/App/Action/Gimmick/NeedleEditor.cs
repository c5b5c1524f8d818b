/*
 * Holds a needle kind and a horizontal size as editor data, with no runtime logic.
 */
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class NeedleEditor : MonoBehaviour
    {
        public enum Type
        {
            Default,
            Hidden,
        }

        private const int Min = 2;
        private const int Max = 500;

        [SerializeField]
        private Type _Type;
        /// <summary>
        /// Saved but hidden from the Inspector; starts at Min.
        /// </summary>
        [SerializeField, HideInInspector]
        private int SizeX = Min;
    }
}
