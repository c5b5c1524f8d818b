/*
 * Each frame pushes every object with a SpriteRenderer under this one (itself included if it has
 * one) further outward and spins them around the center, while the circle collider grows to cover
 * them.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class EnemyActRotation : MonoBehaviour
    {
        [SerializeField] private float _SpeedMove = 3f;
        [SerializeField] private float _SpeedAngle = 180f;
        [SerializeField] private float _AddRadius = 0.7f;

        private void Start()
        {
            var obj = GetComponentsInChildren<SpriteRenderer>().Select( x => x.gameObject ).ToList();
            var coll = GetComponent<CircleCollider2D>();

            // 移動位置をを求める
            var dist = 0f;
            var angle = 0f;
            // 更新
            this.UpdateAsObservable().Subscribe( _ =>
            {
                dist += _SpeedMove * Time.deltaTime;
                angle += _SpeedAngle * Time.deltaTime;

                // 位置計算
                var rot = angle;
                // Objects are spaced evenly; with 4 sprites at an angle of 30, they sit at 30,
                // 120, 210 and 300 degrees.
                var addRot = 360f / obj.Count;
                obj.ForEach( x =>
                {
                    var q = Quaternion.Euler( 0, 0, rot );
                    // Rotating the up vector by the angle and scaling it by dist places each
                    // object dist units from the center.
                    x.transform.localPosition = q * Vector3.up * dist;
                    rot += addRot;
                } );

                // 当たり判定り
                coll.radius = dist + _AddRadius;
            } );
        }
    }
}
