/*
 * SendEvent activates an object and runs OnReceive on its IReceiveMessage handlers, while
 * IsPlayerDistance tests whether the player is within a radius.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action
{
    public static class GameObjectExtension
    {
        public static void SendEvent( this GameObject go )
        {
            if ( go == null ) return;

            go?.SetActive( true );
            // When the object itself has no handler, each direct child is activated and sent
            // OnReceive instead, going one level deep only.
            if( !ExecuteEvents.Execute<IReceiveMessage>( go, null, ( target, ev ) => target.OnReceive() ) )
            {
                for( var i = 0; i < go.transform.childCount; i++ )
                {
                    go?.transform.GetChild( i ).gameObject.SetActive( true );
                    ExecuteEvents.Execute<IReceiveMessage>( go.transform.GetChild( i ).gameObject, null, ( target, ev ) => target.OnReceive() );
                }
            }
        }

        public static bool IsPlayerDistance( this GameObject go, float distance = 6f )
        {
            var player = GameObject.FindWithTag( Tag.Player );
            if( player == null ) return false;
            // Distance is measured in 2D, ignoring Z; the radius defaults to 6 and is inclusive.
            return Vector2.Distance( go.transform.position, player.transform.position ) <= distance;
        }
    }
}
