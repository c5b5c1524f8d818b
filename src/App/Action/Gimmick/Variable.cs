using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// 変数: the value that the variable events read and write.
    /// </summary>
    public class Variable<T> : MonoBehaviour, IVariable<T>
    {
        [SerializeField] private T _Value;

        public T Get() { return _Value; }

        public void Set(T value) { _Value = value; }
    }

    /// <summary>
    /// 変数（真偽値）
    /// </summary>
    public class VariableBoolean : Variable<bool> { }

    /// <summary>
    /// 変数（整数）
    /// </summary>
    public class VariableInteger : Variable<int> { }

    /// <summary>
    /// 変数（小数）
    /// </summary>
    public class VariableFloat : Variable<float> { }
}
