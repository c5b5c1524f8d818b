namespace LansaNo.App.Network
{
    /// <summary>
    /// 通信用定義.
    /// </summary>
    public static class Define
    {
        //  通信先サーバーアドレス.
        public const string UrlServer = "https://game-api.example";

        //  現在のバージョン.
        public static int Version = 1;
    }
}
