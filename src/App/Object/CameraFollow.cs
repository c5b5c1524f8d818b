/*
 * Each frame, after other updates, sets the camera's X to the X of the object found by Tag.Player
 * and keeps its own Y and Z; the inspector flag or IsDisable turns this off. ForceMove tweens X
 * with LeanTween instead.
 */
using UnityEngine;

namespace LansaNo.App.Object
{
    /// <summary>
    /// メインカメラをプレイヤーのX座標に追従させる.
    /// </summary>
    public class CameraFollow : MonoBehaviour
    {
        /// <summary> プレイヤーを追従するカメラか </summary>
        [SerializeField] private bool _IsDynamic = true;

        public bool IsDynamic { get { return _IsDynamic; } }

        /// <summary> 追従を一時停止する </summary>
        public bool IsDisable { get; set; }

        private void LateUpdate()
        {
            if (!_IsDynamic || IsDisable) { return; }

            var player = GameObject.FindWithTag(Tag.Player);
            if (player == null) { return; }

            var pos = transform.position;
            pos.x = player.transform.position.x;
            transform.position = pos;
        }

        /// <summary> targetX まで seconds 秒で移動する（追従の停止とは無関係） </summary>
        public void ForceMove(float targetX, float seconds)
        {
            var pos = transform.position;
            pos.x = targetX;
            // While following stays on, LateUpdate overwrites X every frame, so set IsDisable
            // first for this move to show.
            LeanTween.move(gameObject, pos, seconds).setEaseLinear();
        }
    }
}
