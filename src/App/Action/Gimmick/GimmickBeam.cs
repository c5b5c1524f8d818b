/*
 * Grows the sprite's height by 50 units per second until it passes 30 or the trigger touches a
 * ground-tagged collider, whichever comes first.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class GimmickBeam : MonoBehaviour
    {
        private const float Speed = 50f;
        private const float Limit = 30f;

        private void Start()
        {
            var sr = GetComponent<SpriteRenderer>();

            // 伸びる
            System.IDisposable disposableGrow = null;
            disposableGrow = this.UpdateAsObservable().Subscribe( _ =>
            {
                sr.size = new Vector2( sr.size.x, sr.size.y + Time.deltaTime * Speed );
                // Starting from a height of 0 at 60 fps, growth passes the limit after about 36
                // frames.
                if( sr.size.y > Limit ) disposableGrow?.Dispose();
            });

            // 地面にぶつかったら
            this.OnTriggerEnter2DAsObservable().Where( x => x.CompareTag( Tag.Ground ) ).Subscribe( _ => disposableGrow?.Dispose() );
        }
    }
}
