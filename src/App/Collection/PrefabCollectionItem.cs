/*
 * Carries the sprite and voice clip that a collection item's Addressables prefab supplies to the
 * slot and the detail popup.
 */
using UnityEngine;

namespace LansaNo.App.Collection
{
    public class PrefabCollectionItem : MonoBehaviour
    {
        [SerializeField] Sprite _Sprite = null;
        [SerializeField] AudioClip _Audio = null;
        
        public Sprite Sprite
        {
            get { return _Sprite; }
            set { _Sprite = value; }
        }

        public AudioClip Audio
        {
            get { return _Audio; }
            set { _Audio = value; }
        }
    }
}
