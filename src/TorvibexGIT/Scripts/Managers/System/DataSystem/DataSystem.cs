/*
 * Runs the in-game clock. While TimeSwitch is on, each DateSystemUpdate call advances two counters
 * by the frame time multiplied by TimeScale. GameTime grows without limit and drives the weekday;
 * DayTime wraps back by ConfigModel.GameTime_AvailableTime and drives the hour range. A new hour
 * range, a new day and switching the clock on or off are each sent as global events. Init sets the
 * starting values, and a handler registered in OnInit re-derives the cached hour range once save
 * data is loaded.
 */
using System;
using UnityEngine;
using QFramework;

namespace Torvibex
{
    public class TimeSwitchChangeEvent
    {
        public bool On;
    }
    
    public class TimeRangeChangeEvent
    {
        public TimeRange CurTimeRange;
    }
    
    public class NewDayChangeEvent
    {
        
    }
    
    
 public class DateSystem : AbstractSystem
    {
        private float mDayTime;
        private float mGameTime;
        private float mTimeScale;
        private bool mTimeSwitch;
        private TimeRange mTimeRange;
        /// <summary>
        /// Setting DayTime directly neither updates the cached hour range nor sends an event; the
        /// next NextSecond call does that.
        /// </summary>
        public float DayTime
        {
            get
            {
                return mDayTime;
            }
            set
            {
                mDayTime = value;
            }
        }
        
        public float GameTime
        {
            get
            {
                return mGameTime;
            }
            set
            {
                mGameTime = value;
            }
        }
        
        
        public int CurrentWeekday
        {
            // Whole days of total game time modulo 7. For example, 54000 s is less than one day
            // and gives 0, and 8 days give 1.
            get {return (int)TimeSpan.FromSeconds(GameTime).Days % 7; }
        }
        
        public bool TimeSwitch
        {
            get
            {
                return mTimeSwitch;
                
            }
            // The event is sent on every set, even when the value does not change.
            set
            {
                mTimeSwitch = value;
                
                TypeEventSystem.Global.Send(new TimeSwitchChangeEvent() {On = value});
            }
        }
        
        public TimeRange TimeRange
        {
            get
            {
                // While the cache still holds None, the range is computed from DayTime on demand.
                if (mTimeRange != TimeRange.None) return mTimeRange;
                    
                return ConvertHourToTimeRange(TimeSpan.FromSeconds(mDayTime).Hours);
            }
        }
        
        public float TimeScale
        {
            get
            {
                return mTimeScale;
            }
        }
        
        protected override void OnInit()
        {
            mTimeScale = ConfigModel.GameTime_TimeScale;

            mTimeRange = TimeRange.None;

            // Caches the range of the loaded DayTime, so the first tick after loading sends a
            // change event only if the hour really differs. Before this runs the cache holds None,
            // and the first tick always sends one.
            TypeEventSystem.Global.Register<SaveDataLoadedEvent>((SaveDataLoadedEvent eventData) =>
            {
                mTimeRange = ConvertHourToTimeRange(TimeSpan.FromSeconds(mDayTime).Hours);
            });
        }
        
        public void Init()
        {
            // 54000 seconds is 15 hours, so a fresh game starts in Hour_15_16 with both counters
            // equal.
            mDayTime = 54000;
            mGameTime = 54000;
            mTimeSwitch = true;
            
        }

        public void DateSystemUpdate()
        {
            if (!mTimeSwitch) return;
            
            // Time.deltaTime is real seconds since the last frame; multiplied by TimeScale it
            // becomes game seconds.
            NextSecond(Time.deltaTime * mTimeScale);
        }
    
        /// <summary>
        /// Returns true only on the call that wraps DayTime into a new day.
        /// </summary>
        public bool NextSecond(float value)
        {
            mGameTime += value;
            mDayTime += value;

            // Hours is the hour-of-day part of the span, so 90000 s gives 1, not 25.
            TimeRange curTimeRange = ConvertHourToTimeRange(TimeSpan.FromSeconds(mDayTime).Hours);
            if ( curTimeRange != mTimeRange)
            {
                mTimeRange = curTimeRange;
                
                TypeEventSystem.Global.Send(new TimeRangeChangeEvent() {CurTimeRange = curTimeRange});
            }

            
            // The hour range was checked against the pre-wrap DayTime, and the range event goes
            // out before the new-day event in the same call. Only one day is subtracted, so a
            // single step longer than a day leaves DayTime still at or above the limit.
            if (mDayTime >= ConfigModel.GameTime_AvailableTime)
            {
                mDayTime -= ConfigModel.GameTime_AvailableTime;
                
                TypeEventSystem.Global.Send(new NewDayChangeEvent());
                
                return true;
            }
            
            return false;
        }

        private TimeRange ConvertHourToTimeRange(int hour)
        {
            TimeRange result;
            
            // Maps hours 0 to 23 one-to-one onto TimeRange values; any other input gives None.
            switch (hour)
            {
                case 0:
                    result = TimeRange.Hour_00_01;
                    break;
                case 1:
                    result = TimeRange.Hour_01_02;
                    break;
                case 2:
                    result = TimeRange.Hour_02_03;
                    break;
                case 3:
                    result = TimeRange.Hour_03_04;
                    break;
                case 4:
                    result = TimeRange.Hour_04_05;
                    break;
                case 5:
                    result =  TimeRange.Hour_05_06;
                    break;
                case 6:
                    result =  TimeRange.Hour_06_07;
                    break; 
                  case 7:
                      result =  TimeRange.Hour_07_08;
                      break;
                  case 8:
                      result = TimeRange.Hour_08_09;
                      break;
                  case 9:
                      result = TimeRange.Hour_09_10;
                      break;
                  case 10:
                      result = TimeRange.Hour_10_11;
                      break;
                  case 11:
                      result = TimeRange.Hour_11_12;
                      break;
                  case 12:
                      result = TimeRange.Hour_12_13;
                      break;
                  case 13:
                      result = TimeRange.Hour_13_14;
                      break;
                  case 14:
                      result = TimeRange.Hour_14_15;
                      break;
                  case 15:
                      result = TimeRange.Hour_15_16;
                      break;
                  case 16:
                      result = TimeRange.Hour_16_17;
                      break;
                  case 17:
                      result =  TimeRange.Hour_17_18;
                      break;
                  case 18:
                      result =  TimeRange.Hour_18_19;
                      break; 
                   case 19:
                       result =  TimeRange.Hour_19_20;
                       break;
                   case 20:
                       result = TimeRange.Hour_20_21;
                       break;
                   case 21:
                       result = TimeRange.Hour_21_22;
                       break;
                   case 22:
                       result = TimeRange.Hour_22_23;
                       break;
                   case 23:
                       result =  TimeRange.Hour_23_00;
                       break;
                   default:
                       result =  TimeRange.None;
                       break;
            }

            return result;
        }
    }
}
