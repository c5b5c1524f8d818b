/*
 * Exposes a sprite array assigned in the Inspector, read-only to code.
 */
using UnityEngine;

namespace LansaNo.App.Collection
{
    public class PrefabSprite : MonoBehaviour
    {
        [SerializeField] Sprite[] _Sprites = null;

        public Sprite[] Sprites => _Sprites;
    }
}
