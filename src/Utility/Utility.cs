namespace LansaNo.Utility
{
    public static class Utility
    {
        /// <summary>
        /// Fixed seed, so a run repeats.
        /// </summary>
        private static readonly System.Random _Random = new System.Random(0);

        /// <summary>
        /// 何もしない (a default for callbacks).
        /// </summary>
        public static void Nothing()
        {
        }

        /// <summary>
        /// An index in [0, max).
        /// </summary>
        public static int GetRandom(int max)
        {
            return _Random.Next(max);
        }
    }
}
