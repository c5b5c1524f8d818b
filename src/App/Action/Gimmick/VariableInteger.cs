using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// 変数（整数）
    /// </summary>
    public class VariableInteger : MonoBehaviour, IVariable<int>
    {
        [SerializeField] private int _Value;

        public int Get() { return _Value; }

        public void Set(int value) { _Value = value; }
    }
}
