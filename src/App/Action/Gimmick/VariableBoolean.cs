using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// 変数（真偽値）
    /// </summary>
    public class VariableBoolean : MonoBehaviour, IVariable<bool>
    {
        [SerializeField] private bool _Value;

        public bool Get() { return _Value; }

        public void Set(bool value) { _Value = value; }
    }
}
