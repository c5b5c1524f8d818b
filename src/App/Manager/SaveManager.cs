using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LansaNo.App.Network;

namespace LansaNo.App.Manager
{
    /// <summary>
    /// セーブデータ. One object, read from Application.persistentDataPath/save.json on Awake and
    /// written there as JSON by Save.
    /// </summary>
    public class SaveManager : LansaNo.Core.Singleton<SaveManager>
    {
        private const string FileName = "save.json";

        /// <summary>
        /// メニューの解放状況.
        /// </summary>
        public enum MenuProcessType
        {
            UnLockedGacha,
            UnLockedBonus,
            UnLockedAll,
        }

        /// <summary>
        /// 未受け取りの景品.
        /// </summary>
        [Serializable]
        public class NotAcceptedData
        {
            public int Id;
            public string Code;
            public string Name;
            /// <summary>
            /// The receipt deadline as DateTime ticks.
            /// </summary>
            public long LimitTicks;

            /// <summary>
            /// now is TimeManager.NowTime; the deadline is turned onto that clock.
            /// </summary>
            public bool IsInTime(float now)
            {
                var limit = new TimerUnit();
                limit.Load(LimitTicks);
                return now < limit;
            }
        }

        [Serializable]
        public class GachaData
        {
            public string UserId;
            public string Guid = System.Guid.NewGuid().ToString();
            /// <summary>
            /// Normal tickets as the server counted them.
            /// </summary>
            public int TicketNormalRaw;
            /// <summary>
            /// Normal tickets picked up here and not yet sent.
            /// </summary>
            public int TicketNormalAdd;
            public int TicketGold;
            /// <summary>
            /// Gold tickets picked up here and not yet sent.
            /// </summary>
            public int TicketGoldAdd;
            public int TicketPlatinum;
            public int RaphaelMedal;
            public bool IsGachaVisited;
            public List<NotAcceptedData> NotAccepted = new List<NotAcceptedData>();

            /// <summary>
            /// Normal tickets held: the server's count plus the unsent ones.
            /// </summary>
            public int TicketNormal
            {
                get { return TicketNormalRaw + TicketNormalAdd; }
                set { TicketNormalRaw = value; }
            }
        }

        [Serializable]
        public class StageData
        {
            public bool IsEnter;
            public int CheckPointNo;
        }

        /// <summary>
        /// Stage data by stage number; it grows on first use of a number.
        /// </summary>
        [Serializable]
        public class StageList
        {
            public List<StageData> Items = new List<StageData>();

            public StageData this[int stageNo]
            {
                get
                {
                    while (Items.Count <= stageNo)
                    {
                        Items.Add(new StageData());
                    }
                    return Items[stageNo];
                }
            }
        }

        [Serializable]
        public class GameData
        {
            public StageList Stage = new StageList();
        }

        [Serializable]
        public class LoginBonusData
        {
            public int Count;
            /// <summary>
            /// The date of the last check as DateTime ticks.
            /// </summary>
            public long LastTicks;

            /// <summary>
            /// True when the day changed since the last check; remembers now.
            /// </summary>
            public bool Check(DateTime now)
            {
                var last = new DateTime(LastTicks);
                LastTicks = now.Ticks;
                return last.Date != now.Date;
            }
        }

        [Serializable]
        public class BonusData
        {
            /// <summary>
            /// End of the fever as DateTime ticks.
            /// </summary>
            public long BonusTicks;
            public long GenerationTicks;
            public bool IsBonusVisited;
            public List<bool> IsBonusTickets = new List<bool>();
        }

        [Serializable]
        public class ConfigData
        {
            public bool IsOpning;
            public MenuProcessType MenuProcess;
        }

        [Serializable]
        public class CampaignData
        {
            /// <summary>
            /// The last campaign shown.
            /// </summary>
            public int Id;
            public bool IsNotAccepted;
            /// <summary>
            /// The last exchange limit shown, as DateTime ticks.
            /// </summary>
            public long LimitTicks;

            /// <summary>
            /// True for a limit not checked before; remembers it.
            /// </summary>
            public bool Check(DateTime limit)
            {
                if (LimitTicks == limit.Ticks)
                {
                    return false;
                }
                LimitTicks = limit.Ticks;
                return true;
            }
        }

        [Serializable]
        public class AdData
        {
            public int InterstitialCount;
            /// <summary>
            /// 0 turns the game-over interstitial off.
            /// </summary>
            public int PopupCount;
        }

        [Serializable]
        private class SaveData
        {
            public GachaData Gacha = new GachaData();
            public GameData Game = new GameData();
            public LoginBonusData LoginBonus = new LoginBonusData();
            public BonusData Bonus = new BonusData();
            public ConfigData Config = new ConfigData();
            public CampaignData Campaign = new CampaignData();
            public AdData Ad = new AdData();
        }

        private SaveData _Data;

        public GachaData Gacha => _Data.Gacha;
        public GameData Game => _Data.Game;
        public LoginBonusData LoginBonus => _Data.LoginBonus;
        public BonusData Bonus => _Data.Bonus;
        public ConfigData Config => _Data.Config;
        public CampaignData Campaign => _Data.Campaign;
        public AdData Ad => _Data.Ad;

        private static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        private void Awake()
        {
            _Data = File.Exists(FilePath) ? JsonUtility.FromJson<SaveData>(File.ReadAllText(FilePath)) : new SaveData();
        }

        public void Save()
        {
            File.WriteAllText(FilePath, JsonUtility.ToJson(_Data));
        }
    }
}
