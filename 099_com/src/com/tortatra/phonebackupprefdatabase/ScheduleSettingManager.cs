/*
 * Reads and writes the schedule settings as text preferences through SyncLauncher. These cover the
 * automatic sync mode, day of month and day of week, a minimum and maximum hour, an hour and
 * minute, a stored time value and the stop-if-no-change flag. Each setter turns its number into
 * decimal text, and each getter parses it back. Getters substitute a fixed fallback when
 * GetPreference or the parse throws; errors are logged under TAG and never rethrown. load and add
 * instead hand a whole ScheduleSetting to the model's own load and set.
 */
using System;
using com.tortatra.phonebackupprefdatabase.model;
using Logging;
using SyncEngineWrapper;

namespace com.tortatra.phonebackupprefdatabase
{
    public class ScheduleSettingManager
    {
        private const string TAG = "ScheduleSettingManager - ";

        /// <summary>
        /// Values that getStopIfNoChange can return from STOP_IF_NO_CHANGE; the getter's fallback
        /// of 0 equals the DESACTIVATED value.
        /// </summary>
        public const int STOP_IF_NO_CHANGE_DESACTIVATED = 0;
        public const int STOP_IF_NO_CHANGE_ACTIVATED = 1;

        /// <summary>
        /// Load ScheduleSetting.
        /// </summary>
        /// <returns>model</returns>
        public static ScheduleSetting load()
        {
            // Constructed before the try, so a ScheduleSetting is returned even when its load
            // throws.
            ScheduleSetting scheduleSetting = new ScheduleSetting();
            try
            {
                scheduleSetting.load();
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "load : Failed writing to log file: " + e.Message);
            }

            return scheduleSetting;
        }

        /// <summary>
        /// Add ScheduleSetting.
        /// </summary>
        /// <param name="a_scheduleSetting">ScheduleSetting</param>
        public static void add(ScheduleSetting a_scheduleSetting)
        {
            try
            {
                // Delegates to the model's static set; failures are only logged, so callers get no
                // signal.
                ScheduleSetting.set(a_scheduleSetting);
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "add : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Update Auto Sync Mode : ScheduleSetting property in preference manager
        /// </summary>
        /// <param name="a_AutoSyncMode"></param>
        public static void updateAutoSyncMode(int a_AutoSyncMode)
        {
            try
            {
                // No range check is made: any integer is stored as decimal text and read back
                // unchanged by getAutoSyncMode.
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.AUTO_SYNC_MODE, Convert.ToString(a_AutoSyncMode));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateAutoSyncMode : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Get Auto Sync Mode
        /// </summary>
        /// <returns>AutoSyncMode</returns>
        public static int getAutoSyncMode()
        {
            // The fallback is 1, unlike most getters here. It matches the "1" default handed to
            // GetPreference, so absent and unparsable values read the same.
            int AutoSyncMode = 1;
            try
            {
                AutoSyncMode = int.Parse(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.AUTO_SYNC_MODE, "1"));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getAutoSyncMode : Failed writing to log file: " + e.Message);
            }
            return AutoSyncMode;
        }

        /// <summary>
        /// Update Auto Sync Day Of Month.
        /// </summary>
        /// <param name="a_AutoSyncDayOfMonth">a_AutoSyncDayOfMonth</param>
        public static void updateAutoSyncDayOfMonth(int a_AutoSyncDayOfMonth)
        {
            try
            {
                // The day number is stored as given; nothing here checks it against the days of a
                // month.
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.AUTO_SYNC_DAY_OF_MONTH, Convert.ToString(a_AutoSyncDayOfMonth));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateAutoSyncDayOfMonth : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Get Auto Sync Day Of Month.
        /// </summary>
        /// <returns>a_AutoSyncDayOfMonth</returns>
        public static int getAutoSyncDayOfMonth()
        {
            // 0 is both the GetPreference default and the catch fallback for the day of month.
            int AutoSyncDayOfMonth = 0;
            try
            {
                AutoSyncDayOfMonth = int.Parse(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.AUTO_SYNC_DAY_OF_MONTH, "0"));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getAutoSyncDayOfMonth : Failed writing to log file: " + e.Message);
            }
            return AutoSyncDayOfMonth;
        }

        /// <summary>
        /// Update Auto Sync Day Of Week
        /// </summary>
        /// <param name="a_AutoSyncDayOfWeek">a_AutoSyncDayOfWeek</param>
        public static void updateAutoSyncDayOfWeek(int a_AutoSyncDayOfWeek)
        {
            try
            {
                // Stored without validation; getAutoSyncDayOfWeek reads it back with a fallback of
                // 0.
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.AUTO_SYNC_DAY_OF_WEEK, Convert.ToString(a_AutoSyncDayOfWeek));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateAutoSyncDayOfWeek : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Get Auto Sync Day of Week
        /// </summary>
        /// <returns>AutoSyncDayOfWeek</returns>
        public static int getAutoSyncDayOfWeek()
        {
            int AutoSyncDayOfWeek = 0;
            try
            {
                AutoSyncDayOfWeek = int.Parse(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.AUTO_SYNC_DAY_OF_WEEK, "0"));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getAutoSyncDayOfWeek : Failed writing to log file: " + e.Message);
            }
            return AutoSyncDayOfWeek;
        }

        /// <summary>
        /// Update Schedule Min Hour
        /// </summary>
        /// <param name="a_scheduleMinHour">a_scheduleMinHour</param>
        public static void updateScheduleMinHour(int a_scheduleMinHour)
        {
            try
            {
                // The minimum and maximum hours are stored under separate keys; nothing here keeps
                // the minimum below the maximum.
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.SCHEDULE_MIN_HOUR, Convert.ToString(a_scheduleMinHour));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateScheduleMinHour : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Get Schedule Min Hour
        /// </summary>
        /// <returns>scheduleMinHour</returns>
        public static int getScheduleMinHour()
        {
            // Together with the maximum-hour fallback of 24, an unset or unreadable pair of hours
            // reads as 0 and 24.
            int scheduleMinHour = 0;
            try
            {
                scheduleMinHour = int.Parse(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.SCHEDULE_MIN_HOUR, "0"));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getScheduleMinHour : Failed writing to log file: " + e.Message);
            }
            return scheduleMinHour;
        }

        /// <summary>
        /// Update Schedule Max Hour
        /// </summary>
        /// <param name="a_scheduleMaxHour">a_scheduleMaxHour</param>
        public static void updateScheduleMaxHour(int a_scheduleMaxHour)
        {
            try
            {
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.SCHEDULE_MAX_HOUR, Convert.ToString(a_scheduleMaxHour));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateScheduleMaxHour : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Get Schedule Max Hour
        /// </summary>
        /// <returns>scheduleMaxHour</returns>
        public static int getScheduleMaxHour()
        {
            // 24 is both the default handed to GetPreference and the value kept when parsing
            // fails.
            int scheduleMaxHour = 24;
            try
            {
                scheduleMaxHour = int.Parse(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.SCHEDULE_MAX_HOUR, "24"));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getScheduleMaxHour : Failed writing to log file: " + e.Message);
            }
            return scheduleMaxHour;
        }

        /// <summary>
        /// Update Schedule Hour
        /// </summary>
        /// <param name="a_scheduleHour">a_scheduleHour</param>
        public static void updateScheduleHour(int a_scheduleHour)
        {
            try
            {
                // Hour and minute are kept under separate keys; writing one does not touch the
                // other.
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.SCHEDULE_HOUR, Convert.ToString(a_scheduleHour));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateScheduleHour : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Get Schedule Hour.
        /// </summary>
        /// <returns>scheduleHour</returns>
        public static int getScheduleHour()
        {
            // 0 is both the GetPreference default and the catch fallback.
            int scheduleHour = 0;
            try
            {
                scheduleHour = int.Parse(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.SCHEDULE_HOUR, "0"));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getScheduleHour : Failed writing to log file: " + e.Message);
            }
            return scheduleHour;
        }

        /// <summary>
        /// Update Schedule Minute
        /// </summary>
        /// <param name="a_scheduleMinute">a_scheduleMinute</param>
        public static void updateScheduleMinute(int a_scheduleMinute)
        {
            try
            {
                // Stored without bounds checking, like the hour.
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.SCHEDULE_MINUTE, Convert.ToString(a_scheduleMinute));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateScheduleMinute : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Get Schedule Minute
        /// </summary>
        /// <returns>scheduleMinute</returns>
        public static int getScheduleMinute()
        {
            int scheduleMinute = 0;
            try
            {
                scheduleMinute = int.Parse(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.SCHEDULE_MINUTE, "0"));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getScheduleMinute : Failed writing to log file: " + e.Message);
            }
            return scheduleMinute;
        }

        /// <summary>
        /// Update Schedule Time
        /// </summary>
        /// <param name="a_scheduleTime">a_scheduleTime</param>
        public static void updateScheduleTime(long a_scheduleTime)
        {
            try
            {
                // The long is written as decimal text, e.g. 1234567890123 becomes "1234567890123",
                // and read back with Convert.ToInt64.
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.SCHEDULE_TIME, Convert.ToString(a_scheduleTime));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateScheduleTime : Failed writing to log file: " + e.Message);
            }
        }

        /// <summary>
        /// Get Schedule Time
        /// </summary>
        /// <returns>scheduleTime</returns>
        public static long getScheduleTime()
        {
            long scheduleTime = 0;
            try
            {
                // The GetPreference default is an empty string. If that string comes back,
                // Convert.ToInt64 throws FormatException, and 0 is returned after logging.
                scheduleTime = Convert.ToInt64(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.SCHEDULE_TIME, ""));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getScheduleTime : Failed writing to log file: " + e.Message);
            }
            return scheduleTime;
        }

        /// <summary>
        /// Get Stop If No Change
        /// </summary>
        /// <returns>StopIfNoChange</returns>
        public static long getStopIfNoChange()
        {
            // The value is parsed as an int and widened to the long return type, so the result
            // always lies within int range. 0, which equals STOP_IF_NO_CHANGE_DESACTIVATED, is
            // returned when the value is absent or unreadable.
            int StopIfNoChange = 0;
            try
            {
                StopIfNoChange = int.Parse(SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.STOP_IF_NO_CHANGE, "0"));
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getStopIfNoChange : Failed writing to log file: " + e.Message);
            }
            return StopIfNoChange;
        }
    }
}
