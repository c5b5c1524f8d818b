/*
 * On a message, hands the destination, layer name, order, entry and exit pipe directions, delay
 * and completion objects to SetWarpPipe on the player-tagged object's Player component; does
 * nothing without a player.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    /// <summary>
    /// warpPipeをトリガーにする
    /// </summary>
    public class EventWarpPipe : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private Transform _Trans;
        [SerializeField] private string _LayerNamer;
        [SerializeField] private int _Order;
        [SerializeField] private PipeDir _PipeFrom;
        [SerializeField] private PipeDir _PipeTo;
        [SerializeField] private float _Delay;
        [SerializeField] private List<GameObject> _CompleteAct;

        void IReceiveMessage.OnReceive()
        {
            var player = GameObject.FindWithTag( Tag.Player );
            if ( player == null ) return;
            player.GetComponent<Player.Player>().SetWarpPipe( _Trans, _LayerNamer, _Order, _PipeFrom, _PipeTo, _Delay, _CompleteAct );
        }
    }
}
