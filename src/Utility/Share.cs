using UnityEngine;

namespace LansaNo.Utility
{
    /// <summary>
    /// シェア. No share sheet here: the request is kept and logged.
    /// </summary>
    public class Share : MonoBehaviour
    {
        public Sprite LastSprite { get; private set; }
        public bool LastIsGot { get; private set; }

        public void Goods(Sprite sprite, bool isGot)
        {
            LastSprite = sprite;
            LastIsGot = isGot;
            Debug.Log($"share goods {sprite?.name} got:{isGot}");
        }
    }
}
