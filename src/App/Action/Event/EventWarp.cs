/*
 * On a message, asks the Player component on the player-tagged object to warp to _Trans; does
 * nothing if no player is found.
 */
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    public class EventWarp : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private Transform _Trans;

        void IReceiveMessage.OnReceive()
        {
            var player = GameObject.FindWithTag( Tag.Player );
            if ( player == null ) return;
            player.GetComponent<Player.Player>().SetWarp( _Trans );
        }
    }
}
