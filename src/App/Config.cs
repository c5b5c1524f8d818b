namespace LansaNo.App
{
    /// <summary>
    /// 起動中だけ保持するフラグ (not saved).
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// Top's startup checks have run once.
        /// </summary>
        public static bool IsOnceRun { get; set; }
        /// <summary>
        /// The game-exchange campaign check is pending for the next network scene.
        /// </summary>
        public static bool IsShowGameCampaign { get; set; }
        /// <summary>
        /// The version was checked in this run.
        /// </summary>
        public static bool IsCheckVersion { get; set; }
    }
}
