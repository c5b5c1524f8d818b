using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// 変数（実数）
    /// </summary>
    public class VariableFloat : MonoBehaviour, IVariable<float>
    {
        [SerializeField] private float _Value;

        public float Get() { return _Value; }

        public void Set(float value) { _Value = value; }
    }
}
