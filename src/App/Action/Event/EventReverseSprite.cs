/*
 * Toggles _Back's sorting on each message. It moves _Back to _Front's layer, one order below
 * _Front, and the next message restores _Back's own layer and order. For example, with _Front at
 * order 5, _Back becomes 4. The original values are captured in Start.
 */
using System;
using LansaNo.App.Action.Event;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    public class EventReverseSprite : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private bool IsHide;

        [SerializeField]
        private SpriteRenderer _Front;
        
        [SerializeField]
        private SpriteRenderer _Back;
        
        
        private int FrontOrder;
        private int BackOrder;

        private string FrontLayerName;
        private string BackLayerName;

        private void Start() {
            FrontOrder = _Front.sortingOrder;
            BackOrder = _Back.sortingOrder;
            FrontLayerName = _Front.sortingLayerName;
            BackLayerName = _Back.sortingLayerName;
        }

        public void OnReceive() {
            
            // IsHide is serialized, so if it starts true, the first message restores the original
            // sorting rather than moving _Back.
            if (IsHide == false) {
                _Back.sortingLayerName = FrontLayerName;
                _Back.sortingOrder = FrontOrder - 1;
                IsHide = true;
            }
            else {
                _Back.sortingLayerName = BackLayerName;
                _Back.sortingOrder = BackOrder;
                IsHide = false;
            }
            
        }
        
    }
}
