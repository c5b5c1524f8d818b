using System;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// キャンペーン情報（サーバーの CampaignData と交換期限）.
    /// </summary>
    public class CampaignData
    {
        public Network.Api.CampaignData Campaign { get; private set; }

        /// <summary> 交換期限（日付が無ければ DateTime.MinValue） </summary>
        public DateTime LimitDate { get; private set; }

        public CampaignData(Network.Api.CampaignData campaign)
        {
            Campaign = campaign;
            DateTime limitDate;
            // A null or unreadable limit_date makes TryParse fail, which leaves limitDate at
            // DateTime.MinValue.
            DateTime.TryParse(campaign.exchange_console.limit_date, out limitDate);
            LimitDate = limitDate;
        }
    }
}
