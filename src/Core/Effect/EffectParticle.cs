using UnityEngine;
using UnityEngine.Events;

namespace LansaNo.Core.Effect
{
    /// <summary>
    /// エフェクト. Calls OnFinished once when _Duration seconds have passed since it was enabled.
    /// </summary>
    public class EffectParticle : MonoBehaviour
    {
        [SerializeField]
        private float _Duration = 1f;
        private float _Elapsed;
        private bool _IsFinished;

        public UnityAction OnFinished;

        private void OnEnable()
        {
            _Elapsed = 0f;
            _IsFinished = false;
        }

        private void Update()
        {
            _Elapsed += Time.deltaTime;
            if (!_IsFinished && _Elapsed >= _Duration)
            {
                _IsFinished = true;
                OnFinished?.Invoke();
            }
        }
    }
}
