/*
 * On a message, sets the tag of each listed object to _Tag, which defaults to the player tag and
 * is hidden in the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    public class EventTag : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<GameObject> _GameObjects;
        [SerializeField, HideInInspector] private string _Tag = Tag.Player;

        void IReceiveMessage.OnReceive()
        {
            _GameObjects.ForEach( x => x.tag = _Tag );
        }
    }
}
