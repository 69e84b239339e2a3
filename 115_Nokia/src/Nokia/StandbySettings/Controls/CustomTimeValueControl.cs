/*
 * Provides a time picker control that reports the hour and minute the user chooses. The caller
 * sets InitHour and InitMinute, then calls Initialize, which puts that time into the picker and
 * enables change callbacks. TimeValueChanged raises ValueChanged with the picked hour and minute
 * once initialization is done. HasChanged, StateName and GetChanges compare the current value with
 * the initial time and write it as a four-digit HHmm state name.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System;
using Microsoft.Phone.Controls;
using Nokia.StandbySettings.Model;

namespace Nokia.StandbySettings.Controls
{
    /// <summary>
    /// Event arguments
    /// </summary>
    public class TimeValueEventArgs : EventArgs
    {
        public int Hour
        {
            get;
            set;
        }

        public int Minute
        {
            get;
            set;
        }

        public TimeValueEventArgs(int hour, int minute)
        {
            Hour = hour;
            Minute = minute;
        }
    }

    /// <summary>
    /// Time value picker control
    /// </summary>
    public partial class CustomTimeValueControl : UserControl
    {
        /// <summary>
        /// Event handler for time change event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void TimeValueChangedDelegate(object sender, TimeValueEventArgs e);

        /// <summary>
        /// ValueChanged event
        /// </summary>
        public event TimeValueChangedDelegate ValueChanged;

        /// <summary>
        /// False until Initialize runs, so TimeValueChanged drops changes made while the picker is
        /// being set up.
        /// </summary>
        private bool _initDone;

        /// <summary>
        /// Must be 0–23, and InitMinute 0–59, or the DateTime constructor in Initialize throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int InitHour
        {
            get;
            set;
        }

        public int InitMinute
        {
            get;
            set;
        }

        public string HeaderText
        {
            get
            {
                return TimeValue.Header.ToString();
            }
            set
            {
                TimeValue.Header = value;
            }
        }

        public CustomTimeValueControl()
        {
            // start with callbacks disabled until initialized
            _initDone = false;
            InitializeComponent();            
        }

        public void Initialize()
        {
            // The date part is fixed; only the hour and minute are read back anywhere in this
            // control.
            TimeValue.Value = new DateTime(2000, 1, 1, InitHour, InitMinute, 0); 
            TimeValue.IsEnabled = true;
            // Set after the value is assigned, so a change raised by that assignment is ignored.
            _initDone = true;
        }

        private void TimeValueChanged(object sender, DateTimeValueChangedEventArgs e)
        {
            if (!_initDone)
                return;

            DateTime? val = TimeValue.Value;

            var d = ValueChanged;
            // A cleared picker (null value) raises no event.
            if (d != null && val.HasValue)
                d(this, new TimeValueEventArgs(val.Value.Hour, val.Value.Minute));
        }

        public bool HasChanged()
        {
            DateTime? val = TimeValue.Value;
            if (val.HasValue)
            {
                // A null value counts as unchanged; otherwise any difference in hour or minute
                // from the initial time counts as a change.
                return ((val.Value.Hour != InitHour) || (val.Value.Minute != InitMinute));
            }
            else
            {
                return false;
            }
        }

        public string StateName()
        {
            DateTime? val = TimeValue.Value;
            if (val.HasValue)
            {
                // Zero-padded hour then minute, e.g. 7:05 gives "0705".
                return String.Format("{0:00}{1:00}", val.Value.Hour, val.Value.Minute);
            }
            else
            {
                // Placeholder state name used when the picker holds no value.
                return "XXXX"; // shouldn't ever get here.
            }
        }

        /// <summary>
        /// Same convention as the multi-value control: {0} is the control's Name, {1} the HHmm
        /// state name.
        /// </summary>
        public void GetChanges(string format, List<string> events)
        {
            if (HasChanged())
            {
                events.Add(String.Format(format, Name, StateName()));
            }
        }
    }
}
