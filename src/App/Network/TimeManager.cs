/*
 * Estimates the current wall-clock time from a base date and Unity's realtimeSinceStartup. Awake
 * takes the device clock as the base, and the first usable server DATE header passed to SetDate
 * replaces it, once. NowDateTime adds the real seconds elapsed since the base was taken, so it
 * keeps advancing without reading the system clock again. NowTime returns those elapsed seconds
 * alone, and TimerUnit keeps its times on that scale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Network
{
    /// <summary>
	/// 時間管理.
	/// </summary>
    public class TimeManager : LansaNo.Core.Singleton<TimeManager>
    {

        /// <summary>
        /// 現在の日時を返す.
        /// </summary>
        public DateTime NowDateTime
        {
            // Example: SetDate at realtime 12.0 with a server date of 10:00:00 gives 10:00:30.5
            // when realtimeSinceStartup reaches 42.5.
            get { return _BootupDate.AddSeconds(Time.realtimeSinceStartup - _RevBootupDate); }
        }

        /// <summary>
        /// 現在の時間を返す.
        /// </summary>
        public float NowTime
        {
            // Counts from whenever the base was last set, so it drops back near zero at the moment
            // SetDate applies the server date.
            get { return Time.realtimeSinceStartup - _RevBootupDate; }
        }

        /// <summary>
        /// 起動日時.
        /// </summary>
        private DateTime _BootupDate = DateTime.MinValue;

        /// <summary>
        /// 起動時のサーバー日時を反映済みか.
        /// </summary>
        private bool  _IsBootup;

        /// <summary>
        /// 起動時の補正時間.
        /// </summary>
        private float _RevBootupDate;


        /// <summary>
        /// 初期化
        /// </summary>
        void Awake()
        {
            //  重複チェック.
            if (Instance != this)
            {
                // Any TimeManager that isn't the singleton Instance destroys its GameObject and
                // never records a base date.
                Destroy(gameObject);
            }
            else
            {
                if (_BootupDate == DateTime.MinValue)
                {
                    _BootupDate = DateTime.Now;
                    _RevBootupDate = Time.realtimeSinceStartup;
                }
            }
        }

        public static void CreateInstance()
        {
            if (null == TimeManager.Instance)
            {
                // Adding the component to a new, active GameObject runs its Awake at once, so the
                // boot date is recorded before this call returns.
                var obj = new GameObject("TimeManager");

                obj.AddComponent<TimeManager>();
            }
        }

        /// <summary>
        /// サーバーの現在時刻を反映される.
        /// </summary>
        /// <param name="header"></param>
        public void SetDate(Dictionary<string, string> header)
        {
            //  起動時のみ.
            if(_IsBootup)
            {
                return;
            }

            // A missing or empty DATE entry returns without setting _IsBootup, so a later header
            // can still apply.
            if (!header.ContainsKey("DATE"))
            {
                return;
            }
            
            var str_date = header["DATE"];

            if (string.IsNullOrEmpty(str_date))
            {
                return;
            }

            try
            {
                // The parsed header date is converted to local time so that it lines up with the
                // DateTime.Now base that Awake uses.
                _BootupDate = DateTime.Parse(str_date);

                _BootupDate = _BootupDate.ToLocalTime();
            }
            catch (Exception)
            {
                // An unparsable date falls back to the device clock and still counts as applied,
                // so later headers are ignored.
                _BootupDate = DateTime.Now;
            }

            // The realtime stamp is taken again along with the new base, so elapsed time counts
            // from this moment.
            _RevBootupDate = Time.realtimeSinceStartup;

            _IsBootup = true;
        }

    }
}
