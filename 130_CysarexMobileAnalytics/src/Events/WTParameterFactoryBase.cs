#region

using System;
using System.Globalization;
using Cysarex.Mobile.Analytics.Events;
using Cysarex.Mobile.Analytics.Events.WP7;
using Cysarex.Mobile.Analytics.Storeage;
using Cysarex.Mobile.Analytics.Utils;

#endregion

namespace Cysarex.Mobile.Analytics.Events
{
    /****
	 * Sort of a base-class for ParamsCommon and ParamsWP7 right now.
	 * 
	 */

    public abstract class WTParameterFactoryBase
    {
        /// <summary>
        /// Sentinel meaning the value has not yet been read from the key-value store in this
        /// process; setLoadTimeStampFromKVP only reads the store while a field still holds this.
        /// </summary>
        protected const long TIME_NOT_LOADED_YET = long.MinValue;
        /// <summary>
        /// Sentinel meaning the store held no usable value, so the next event starts a first visit.
        /// </summary>
        protected const long TIME_NEVER_SET = -1L;

        protected long _LastEventTime = long.MinValue;
        protected long _CurrentSessionStartTime = long.MinValue;
        protected WTDCConfig _dcsConfig;

        protected WTWP7Parameters _WTParams;
        protected WTKeyValuePairStore _KVPStore;


        public abstract void CollectEventData(WTEvent evt, string uri);

        public abstract void EventCollectionPrep(WTEvent evt);

        /// <summary>
        /// Builds a 32-character ID: a leading "2", random hex digits, then the current epoch
        /// milliseconds. With a 13-digit timestamp the loop adds 18 digits, giving 1 + 18 + 13 =
        /// 32.
        /// </summary>
        protected string CreateRandomID()
        {
            var ID = "2";

            string timeNow = WTTimeHelper.GetMillisecondsSince1970().ToString(CultureInfo.InvariantCulture);
            // A new Random per call is seeded from the clock, so two IDs made in the same tick can
            // share their random part.
            var randGenerator = new Random();
            for (int i = 2; i <= 32 - timeNow.Length; i++)
            {
                ID += randGenerator.Next(16).ToString("X1", CultureInfo.InvariantCulture);
            }
            ID += timeNow;

            return ID;
        }

        /* This is our first time loading timestamps in this lifetime, but only if we have never attempted to load this value
         * before do we go look it up in our KVP.This is because every time return from the operating systems tombstone state 
         * we get and invoke new execution of our application, which means we read the value fresh from the store each
         * time through the logic, unless this class variable has already been set once.
         */

        protected void setLoadTimeStampFromKVP(ref long timeStamp, string keyName)
        {
            // Any value other than TIME_NOT_LOADED_YET, including TIME_NEVER_SET, is kept, so the
            // store is read at most once per field per process.
            if (WTParameterFactoryBase.TIME_NOT_LOADED_YET == timeStamp)
            {
                string timeString;
                if (_KVPStore.TryGet(keyName, out timeString))
                {
                    try
                    {
                        timeStamp = Convert.ToInt64(timeString);
                    }
                    catch
                    {
                        // An unparsable stored value is treated the same as a missing one.
                        timeStamp = TIME_NEVER_SET;
                    }
                }
                else
                {
                    timeStamp = TIME_NEVER_SET;
                }
            }

        }

        /// <summary>
        /// Stamps the event time and time zone, then sets first-visit, new-day and new-session
        /// flags. The timestamps are written back to the store so they survive a restart.
        /// </summary>
        protected void DoSessionMaintenanceWork(WTEvent evt)
        {
           
            var timeNow = WTTimeHelper.GetMillisecondsSince1970();

            // Use UTC time stamp rather than a TZ adjusted time to calculate ETS so that we don't wind up with a negative load time     
            evt.AddOrReplace("WT.ets", Convert.ToString(timeNow), true);

            // Must be loaded before the first-visit test below, which compares against
            // TIME_NEVER_SET.
            setLoadTimeStampFromKVP(ref _LastEventTime, "lastEventTime");

            // Add time zone attribute
            string timeZoneOffsetString = WTTimeHelper.GetLocalUtcOffset().ToString();
            // A zero or positive offset gets an explicit "+", so the value always carries a sign.
            if (!timeZoneOffsetString.StartsWith("-"))
            {
                timeZoneOffsetString = "+" + timeZoneOffsetString;
            }
            
            evt.AddOrReplace("WT.tz", timeZoneOffsetString, true);

            // A first visit, or a stored session start of "0", starts a session with all three
            // flags set. The early return skips the day and timeout checks, which would compare
            // against a time that was never set.
            if (_LastEventTime == TIME_NEVER_SET || _KVPStore["currentSessionStartTime"].Equals(Convert.ToString(0)))
            {
                _KVPStore["currentSessionStartTime"] = Convert.ToString(timeNow);
                _CurrentSessionStartTime = timeNow;
                _KVPStore["lastEventTime"] = Convert.ToString(timeNow);
                _LastEventTime = timeNow;
                evt.AddOrReplace("WT.vt_f_s", "1", true);
                evt.AddOrReplace("WT.vt_f_d", "1", true);
                evt.AddOrReplace("WT.vt_f", "1", true);
                return;
            }

            // We can be removed from memory and come back with these values unset.
            setLoadTimeStampFromKVP(ref _CurrentSessionStartTime, "currentSessionStartTime");

            // Both day numbers use the configured time zone so they can be compared with each
            // other. Day-of-year alone means two events exactly a year apart on the same date
            // count as the same day.
            int nowday = WTTimeHelper.DayOfTheYearByTz(_dcsConfig.wt_dc_timezone);

            int yest = WTTimeHelper.DayOfTheYearFromEpochMilliSeconds(_LastEventTime, _dcsConfig.wt_dc_timezone);
            if (yest != nowday)
            {
                evt.AddOrReplace("WT.vt_f_d", "1", true);
            }

            //check timeout and add new session flag if new
            if (timeNow > _LastEventTime + WTTimeHelper.MinutesToMilliSecondsAsLong(_dcsConfig.wt_dc_session_timeout)
                || timeNow > _CurrentSessionStartTime + WTTimeHelper.MinutesToMilliSecondsAsLong(_dcsConfig.wt_dc_session_maximum))
            {
                _CurrentSessionStartTime = timeNow;
                _KVPStore["currentSessionStartTime"] = Convert.ToString(timeNow);

                evt.AddOrReplace("WT.vt_f_s", "1", true);
            }

            // Updated on every event that gets past the first-visit branch, so the idle timeout is
            // measured from the latest event.
            _LastEventTime = timeNow;
            _KVPStore["lastEventTime"] = Convert.ToString(timeNow);
        }

    }
}
