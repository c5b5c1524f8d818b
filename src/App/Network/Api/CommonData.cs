/*
 * Serializable response shapes for the server API, one class per call plus nested classes for
 * inner objects. All fields are public, so a serializer can fill them by name.
 */
using System;

namespace LansaNo.App.Network.Api
{
    /// <summary>
    /// 共通 (メンテナンス時).
    /// </summary>
    [Serializable]
    public class CommonData
    {
        [Serializable]
        public class MaintenanceInfo
        {
            public string message;
        }

        /// <summary>
        /// Holds the message shown while the server is under maintenance.
        /// </summary>
        public MaintenanceInfo maintenance_info;
    }

    /// <summary>
    /// ログイン.
    /// </summary>
    [Serializable]
    public class LoginData
    {
        [Serializable]
        public class User
        {
            public int id;
        }

        public User user;
    }

    /// <summary>
    /// チケット枚数.
    /// </summary>
    [Serializable]
    public class TicketsData
    {
        /// <summary>
        /// Ticket counts per kind: normal, gold and game.
        /// </summary>
        public int NormalTicketNum;
        public int GoldTicketNum;
        public int GameTicketNum;
    }

    /// <summary>
    /// 勲章数.
    /// </summary>
    [Serializable]
    public class MedalData
    {
        [Serializable]
        public class Medals
        {
            public int number;
        }

        public Medals medals;
    }

    /// <summary>
    /// ログイン回数.
    /// </summary>
    [Serializable]
    public class LoginBonusData
    {
        [Serializable]
        public class LoginCounts
        {
            /// <summary>
            /// How many times the user has logged in.
            /// </summary>
            public int cnt;
        }

        public LoginCounts login_counts;
    }

    /// <summary>
    /// ログインボーナス一覧.
    /// </summary>
    [Serializable]
    public class LoginBonusListData
    {
        /// <summary>
        /// One entry per bonus day, each with its day number and prize name.
        /// </summary>
        public System.Collections.Generic.List<LoginBonusItem> present_lists;
    }

    [Serializable]
    public class LoginBonusItem
    {
        public int day;
        public string name;
    }

    /// <summary>
    /// バージョンチェック.
    /// </summary>
    [Serializable]
    public class VersionChecksData
    {
        /// <summary>
        /// One results object, holding the action, the message and the store urls.
        /// </summary>
        public VersionChecksItem results;
    }

    [Serializable]
    public class VersionChecksItem
    {
        //  0: なし, 1: 閉じれないメッセージ, 2: ストアへ.
        public int actions;
        public string messages;

        //  JSON {"android":..., "ios":...}.
        public string urls;
    }

    /// <summary>
    /// キャンペーン.
    /// </summary>
    [Serializable]
    public class CampaignData
    {
        [Serializable]
        public class Campaign
        {
            public int campaign_id;
        }

        [Serializable]
        public class ExchangeConsole
        {
            public int count;
            /// <summary>
            /// A date string. The CampaignData wrapper parses it with DateTime.TryParse, and a
            /// value it cannot read becomes DateTime.MinValue.
            /// </summary>
            public string limit_date;
        }

        //  開催中でなければ null.
        public Campaign campaign;
        /// <summary>
        /// The CampaignData wrapper reads limit_date from here when it is built.
        /// </summary>
        public ExchangeConsole exchange_console;
    }
}
