/*
 * A value that events can both read and overwrite.
 */
namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// イベントから読み書きする変数.
    /// </summary>
    public interface IVariable<T>
    {
        T Get();
        void Set(T value);
    }
}
