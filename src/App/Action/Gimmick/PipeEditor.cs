/*
 * Holds a pipe kind and a vertical size, 2 by default and hidden from the Inspector.
 */
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class PipeEditor : MonoBehaviour
    {
        public enum Type
        {
            Vanilla,
            Warp,
        }

        [SerializeField]
        private Type _Type;
        [SerializeField, HideInInspector]
        private int SizeY = 2;
    }
}
