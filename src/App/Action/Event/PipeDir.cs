/*
 * The four directions a pipe can face.
 */
namespace LansaNo.App.Action.Event
{
    /// <summary>
    /// 土管の向き
    /// </summary>
    public enum PipeDir
    {
        Upward,
        Downward,
        Rightward,
        Leftward,
    }
}
