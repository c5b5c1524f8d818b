/*
 * Holds a point in time in TimeManager.NowTime seconds, lets it be compared with and offset by
 * floats, and converts it to and from wall-clock ticks so it can be stored across sessions.
 */
using System;
using UnityEngine;

namespace LansaNo.App.Network
{
	public class TimerUnit
	{
        public TimerUnit()
        {
            Timer = 0;
        }

        public TimerUnit(float timer)
        {
            Timer = timer;
        }

        /// <summary>
        /// + changes the instance it is given and returns that same object, so every reference to
        /// it sees the new Timer.
        /// </summary>
        public static TimerUnit operator +(TimerUnit unit, float value)
        {
            unit.Timer += value;
            return unit;
    	}

        public static float operator -(TimerUnit unit, float value)
        {
            return unit.Timer - value;
    	}

        public static float operator -(float value, TimerUnit unit)
        {
            return value - unit.Timer;
    	}

        public static bool operator <(float value, TimerUnit unit)
        {
            return value < unit.Timer;
    	}

        public static bool operator >(float value, TimerUnit unit)
        {
            return value > unit.Timer;
            }

        public static bool operator <(TimerUnit unit, float value)
        {
            return unit.Timer < value;
    	}

        public static bool operator >(TimerUnit unit, float value)
        {
            return unit.Timer > value;
        }

        public float Timer { get; set; }

        public long Save()
        {
            // Example: with NowTime 100 and Timer 40, runtime_sub is 60 and the ticks are those of
            // NowDateTime minus 60 seconds.
            var runtime_sub = TimeManager.Instance.NowTime - Timer;

            var date = TimeManager.Instance.NowDateTime.AddSeconds(-runtime_sub);

            return date.Ticks;
    	}

        public void Load(long ticks)
        {
            var save_date = new DateTime(ticks);

            var date = TimeManager.Instance.NowDateTime.Subtract(save_date);

            // Load reverses Save: a date saved 300 seconds ago, loaded with NowTime at 20, gives
            // Timer -280, a point before this session started.
            Timer = TimeManager.Instance.NowTime - (float)date.TotalSeconds;
        }
    }
}
