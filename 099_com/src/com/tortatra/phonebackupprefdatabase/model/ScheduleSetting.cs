/*
 * Mirrors the automatic sync schedule kept as strings in SyncLauncher's preference store: a mode,
 * a day of month and week, an hour window with a chosen hour and minute, a long time value and a
 * stop flag. load reads each key and parses it into the property's integer type, and the static
 * set writes an instance back as text. Properties only hold values, so nothing is saved until set
 * is called. Because set rewrites all nine keys from the instance, editing one value without
 * changing the others requires calling load first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using SyncEngineWrapper;

namespace com.tortatra.phonebackupprefdatabase.model
{
    public class ScheduleSetting
    {
 
        /*** AUTO SCHEDULE ***/

        private int _autoSyncMode;
        /// <summary>
        /// Together with _autoSyncMode, these fields hold values parsed by load and stay zero until
        /// load or a caller sets them.
        /// </summary>
        private int _autoSyncDayOfMonth;
        private int _autoSyncDayOfWeek;
        
        /// <summary>
        /// Nothing in this class checks that ScheduleHour lies between ScheduleMinHour and
        /// ScheduleMaxHour or that ScheduleMinute stays within an hour; values pass through as
        /// stored.
        /// </summary>
        private int _scheduleMinHour;
        private int _scheduleMaxHour;
        private int _scheduleHour;
        private int _scheduleMinute;
        /// <summary>
        /// The only long field, parsed with Convert.ToInt64, so it can hold numbers beyond the int
        /// range used by the other settings.
        /// </summary>
        private long _scheduleTime;
        
        private int _stopIfNochange;

        #region Getter/Setter


        public int AutoSyncMode
        {
            get
            {
                return _autoSyncMode;
            }
            set
            {
                // The comparison only skips a redundant write; no event is raised, so each setter
                // acts as a plain assignment.
                if (_autoSyncMode != value)
                {
                    _autoSyncMode = value;
                }
            }
        }

        public int AutoSyncDayOfMonth
        {
            get
            {
                return _autoSyncDayOfMonth;
            }
            set
            {
                if (_autoSyncDayOfMonth != value)
                {
                    _autoSyncDayOfMonth = value;
                }
            }
        }

        public int AutoSyncDayOfWeek
        {
            get
            {
                return _autoSyncDayOfWeek;
            }
            set
            {
                if (_autoSyncDayOfWeek != value)
                {
                    _autoSyncDayOfWeek = value;
                }
            }
        }

        public int ScheduleMinHour
        {
            get
            {
                return _scheduleMinHour;
            }
            set
            {
                if (_scheduleMinHour != value)
                {
                    _scheduleMinHour = value;
                }
            }
        }

        public int ScheduleMaxHour
        {
            get
            {
                return _scheduleMaxHour;
            }
            set
            {
                if (_scheduleMaxHour != value)
                {
                    _scheduleMaxHour = value;
                }
            }
        }

        public int ScheduleHour
        {
            get
            {
                return _scheduleHour;
            }
            set
            {
                if (_scheduleHour != value)
                {
                    _scheduleHour = value;
                }
            }
        }

        public int ScheduleMinute
        {
            get
            {
                return _scheduleMinute;
            }
            set
            {
                if (_scheduleMinute != value)
                {
                    _scheduleMinute = value;
                }
            }
        }

        public long ScheduleTime
        {
            get
            {
                return _scheduleTime;
            }
            set
            {
                if (_scheduleTime != value)
                {
                    _scheduleTime = value;
                }
            }
        }

        public int StopIfNochange
        {
            get
            {
                return _stopIfNochange;
            }
            set
            {
                if (_stopIfNochange != value)
                {
                    _stopIfNochange = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Every key passes an empty string as the second argument, unlike FlagState's numeric
        /// defaults. Convert.ToInt32 throws FormatException on empty or non-numeric text, so load
        /// requires each key to already hold a number. If one line throws, properties assigned on
        /// earlier lines keep their new values.
        /// </summary>
        public void load()
        {
            AutoSyncMode = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.AUTO_SYNC_MODE, ""));
            AutoSyncDayOfMonth = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.AUTO_SYNC_DAY_OF_MONTH, ""));
            AutoSyncDayOfWeek = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.AUTO_SYNC_DAY_OF_WEEK, ""));
            ScheduleMinHour = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.SCHEDULE_MIN_HOUR, ""));
            ScheduleMaxHour = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.SCHEDULE_MAX_HOUR, ""));
            ScheduleHour = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.SCHEDULE_HOUR, ""));
            ScheduleMinute = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.SCHEDULE_MINUTE, ""));
            // ScheduleTime is parsed as Int64, so a stored "5000000000" loads intact where Int32
            // parsing would throw OverflowException.
            ScheduleTime = Convert.ToInt64(SyncLauncher.GetPreference(PreferenceManagerKeys.SCHEDULE_TIME, ""));
            StopIfNochange = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.STOP_IF_NOCHANGE, ""));
        }

        /// <summary>
        /// Static and takes the instance to save, writing the nine keys in load's order;
        /// Convert.ToString turns ScheduleMinute 5 into "5", which load parses back to 5.
        /// </summary>
        public static void set(ScheduleSetting a_scheduleSetting)
        {
            SyncLauncher.SetPreference(PreferenceManagerKeys.AUTO_SYNC_MODE,Convert.ToString(a_scheduleSetting.AutoSyncMode));
            SyncLauncher.SetPreference(PreferenceManagerKeys.AUTO_SYNC_DAY_OF_MONTH, Convert.ToString(a_scheduleSetting.AutoSyncDayOfMonth));
            SyncLauncher.SetPreference(PreferenceManagerKeys.AUTO_SYNC_DAY_OF_WEEK, Convert.ToString(a_scheduleSetting.AutoSyncDayOfWeek));
            SyncLauncher.SetPreference(PreferenceManagerKeys.SCHEDULE_MIN_HOUR, Convert.ToString(a_scheduleSetting.ScheduleMinHour));
            SyncLauncher.SetPreference(PreferenceManagerKeys.SCHEDULE_MAX_HOUR, Convert.ToString(a_scheduleSetting.ScheduleMaxHour));
            SyncLauncher.SetPreference(PreferenceManagerKeys.SCHEDULE_HOUR, Convert.ToString(a_scheduleSetting.ScheduleHour));
            SyncLauncher.SetPreference(PreferenceManagerKeys.SCHEDULE_MINUTE, Convert.ToString(a_scheduleSetting.ScheduleMinute));
            SyncLauncher.SetPreference(PreferenceManagerKeys.SCHEDULE_TIME, Convert.ToString(a_scheduleSetting.ScheduleTime));
            SyncLauncher.SetPreference(PreferenceManagerKeys.STOP_IF_NOCHANGE, Convert.ToString(a_scheduleSetting.StopIfNochange));
        }

    }
}
