namespace LansaNo.Utility
{
    public static class Utility
    {
        private static readonly System.Random _Random = new System.Random();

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
