using UnityEngine;

namespace LansaNo.App.Event
{
    /// <summary>
    /// プレイヤーの状態を提供する.
    /// </summary>
    public class Provider : MonoBehaviour
    {
        /// <summary> ジャンプ中か（Player が毎フレーム設定） </summary>
        public bool IsJumping { get; private set; }

        public void SetJump(bool isJumping)
        {
            IsJumping = isJumping;
        }
    }
}
