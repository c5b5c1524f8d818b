/*
 * Lists the possible request outcomes and maps an ApiResult to the error text that the Error popup
 * shows.
 */
using System;
using LansaNo.Utility;

namespace LansaNo.App.Network
{

    public class NetworkStatus
    {
        public enum Status
        {
            None,
            OK,

            //  ネットワークに繋がらない.
            Error,
			/// <summary>
			/// NotConnect shares value 2 with Error, so the two can't be told apart at run time.
			/// </summary>
			NotConnect = Error,

            //  タイムアウト.
            Timeout,

            //  メンテナンス.
            Maintenance,

            Bad,    //  5

            /// <summary>
            /// UserSuspended equals Bad (5), and the members after it count on from there:
            /// UserBanned 6, UserNone 7, ErrorUnknown 8, Max 9.
            /// </summary>
            UserSuspended = Bad,
            UserBanned,
            UserNone,
            ErrorUnknown,

            Max,
        }

        public NetworkStatus()
        {
        }

        /// <summary>
        /// エラー文言取得.
        /// </summary>
        public static string Text(ApiResult result)
        {
            // ErrorUnknown and Max show the Error5 text with ErrorCode in place of {str}, or
            // "unknown" when the code is null or empty.
            if (result.Status >= Status.ErrorUnknown)
            {
                var str = string.IsNullOrEmpty(result.ErrorCode) ? "unknown" : result.ErrorCode;

                return TextData.Get("Error5").Replace("{str}", string.Format("{0}",str));
            }

            if (result.Status >= Status.Bad)
            {
                // Statuses 5 to 7 show Error5 with the status number instead; for example,
                // UserBanned gives "6".
                return TextData.Get("Error5").Replace("{str}", string.Format("{0}",(int)result.Status));
            }

            // Only statuses 0 to 4 get here, matching the five TextError entries; for example,
            // Timeout (3) looks up "Error3".
            return TextData.Get(TextError[(int)result.Status]);
        }

        //  エラー文言.
        static private readonly string[] TextError =
        {
            string.Empty,   //  None.
            string.Empty,   //  OK.
            "Error2",       //  Error.
            "Error3",       //  Timeout.
            "Error4",       //  Maintenance.
        };
    }
}
