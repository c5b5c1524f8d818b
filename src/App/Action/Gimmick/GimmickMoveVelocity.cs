using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// Moves its Rigidbody2D at a constant velocity; TurnBack reverses it.
    /// </summary>
    public class GimmickMoveVelocity : MonoBehaviour
    {
        [SerializeField] private Vector2 _Velocity;

        private Rigidbody2D _Rigid;

        private void Awake()
        {
            _Rigid = GetComponent<Rigidbody2D>();
        }

        private void FixedUpdate()
        {
            _Rigid.velocity = _Velocity;
        }

        public void TurnBack()
        {
            _Velocity = -_Velocity;
        }
    }
}
