/*
 * Box gimmick base: Awake collects the Animators of direct children named "Box", and
 * StartBoxAction triggers them all. A coroutine then polls the first one until its "Action" state
 * reaches 70 percent, then calls the overridable EndBoxAction once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class GimmickBoxBase : MonoBehaviour
    {
        private List<Animator> _Anims = new List<Animator>();
        
        protected virtual void Awake()
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                var go = transform.GetChild( i ).gameObject;
                // Only direct children with exactly this name are used; _Anims follows child
                // order, and the first entry decides when the action ends.
                if( !go.name.Equals( "Box" ) ) continue;
                _Anims.Add( go.GetComponent<Animator>() );
            }
        }

        protected void StartBoxAction()
        {
            _Anims.ForEach( x => x.SetTrigger( AnimationKey.IsAction ) );
            StartCoroutine( WaitAnimAction() );
        }

        private IEnumerator WaitAnimAction()
        {
            while( true )
            {
                var info = _Anims[0].GetCurrentAnimatorStateInfo( 0 );
                if( info.IsName( "Action" ) && info.normalizedTime >= 0.7f )
                {
                    EndBoxAction();
                    break;
                }
                // Polls again on the next frame.
                yield return null;
            }
        }

        protected virtual void EndBoxAction()
        {
        }
    }
}
