/*
 * Holds the animator parameter name shared by gimmick code.
 */
namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// アニメーターのパラメータ名
    /// </summary>
    public static class AnimationKey
    {
        public const string IsAction = "IsAction";
    }
}
