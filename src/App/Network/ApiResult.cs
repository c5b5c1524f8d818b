/*
 * Carries the outcome of one server call: a NetworkStatus.Status plus the raw response JSON and an
 * error code, both null unless passed in. Status has a public setter, which ApiManager.CancelGoods
 * uses to turn some failures into OK.
 */
namespace LansaNo.App.Network
{
    /// <summary>
    /// 処理結果・戻り値返却用クラス.
    /// </summary>
    public class ApiResult
    {
        public ApiResult(NetworkStatus.Status status, string json = null, string code = null)
        {
            Status = status;
            ErrorCode = code;
            Json = json;
        }

        /// <summary>
        /// ステータス.
        /// </summary>
        public NetworkStatus.Status Status { get; set; }

        /// <summary>
        /// エラーコード.
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// JSON文字列.
        /// </summary>
        public string Json { get; set; }

        /// <summary>
        /// 正常系結果か.
        /// </summary>
        public bool IsFine
        {
            // Only OK counts as fine; None (0) is neither fine nor an error.
            get { return Status == NetworkStatus.Status.OK; }
        }

        /// <summary>
        /// エラー系結果か.
        /// </summary>
        public bool IsError
        {
            // True for Error (2) and everything after it in the enum: Timeout, Maintenance, Bad
            // and the user and unknown statuses.
            get { return Status >= NetworkStatus.Status.Error; }
        }

    }
}
