using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using DisplaySettingsLibrary;
using Microsoft.Phone.Controls;

namespace TouchDisplaySettings
{
    /// <summary>
    /// An on/off switch for one display feature: Initialize shows the feature's state (on when its value is 1) and
    /// from then on each switch writes 1 or 0 to it; ReportChanges tells what differs from the state at Initialize.
    /// </summary>
    public class RegistrySwitchValueControl : ToggleSwitch
    {
        private int _initialValue;

        public DisplaySettingsFeature Feature { get; set; }

        public string HeaderText
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public string Description { get; set; }

        public string StateLabelChecked { get; set; }

        public string StateLabelUnchecked { get; set; }

        public void Initialize()
        {
            _initialValue = App.DisplaySettingsClient.GetFeatureValue(Feature);
            IsChecked = _initialValue == 1;
            Content = IsChecked == true ? StateLabelChecked : StateLabelUnchecked;
            Checked += (s, e) => Switched(1, StateLabelChecked);
            Unchecked += (s, e) => Switched(0, StateLabelUnchecked);
        }

        /// <summary>
        /// Adds "Feature_value" (by the given format) when the feature's value is not what it was at Initialize.
        /// </summary>
        public void ReportChanges(string format, List<string> changes)
        {
            int value = App.DisplaySettingsClient.GetFeatureValue(Feature);

            if (value != _initialValue)
            {
                changes.Add(string.Format(format, Feature, value.ToString(CultureInfo.InvariantCulture)));
            }
        }

        private void Switched(int value, string label)
        {
            App.DisplaySettingsClient.SetFeatureValue(Feature, value);
            Content = label;
        }
    }
}
