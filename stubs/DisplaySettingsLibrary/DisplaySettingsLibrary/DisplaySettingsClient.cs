// Stands in for the phone's native DisplaySettingsLibrary.DisplaySettingsClient: the display driver's feature
// settings. They are the lines `Name=value` of the file that PHONE_DISPLAY names (a feature listed there is
// supported, a `...Supported` feature only with a value other than 0; `Name.Max=value` gives its maximum; a text
// feature keeps its text); without the file no feature is supported. A change is written back into the file and
// recorded for the host as [display] Name = value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PhoneHostRuntime;

namespace DisplaySettingsLibrary
{
    public sealed class DisplaySettingsClient
    {
        private readonly string _file = Environment.GetEnvironmentVariable("PHONE_DISPLAY");
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public DisplaySettingsClient()
        {
            if (string.IsNullOrEmpty(_file) || !File.Exists(_file))
                return;
            foreach (string line in File.ReadAllLines(_file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    _values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        public bool IsFeatureSupported(DisplaySettingsFeature feature)
        {
            return _values.ContainsKey(feature.ToString()) && (!feature.ToString().EndsWith("Supported") || GetFeatureLongValue(feature) != 0);
        }

        public int GetFeatureValue(DisplaySettingsFeature feature)
        {
            return (int)GetFeatureLongValue(feature);
        }

        public long GetFeatureLongValue(DisplaySettingsFeature feature)
        {
            long value;
            return long.TryParse(GetFeatureStringValue(feature), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public int GetFeatureMaxValue(DisplaySettingsFeature feature)
        {
            string text;
            int value;
            return _values.TryGetValue(feature + ".Max", out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public string GetFeatureStringValue(DisplaySettingsFeature feature)
        {
            string text;
            return _values.TryGetValue(feature.ToString(), out text) ? text : string.Empty;
        }

        public void SetFeatureValue(DisplaySettingsFeature feature, int value)
        {
            SetFeatureStringValue(feature, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetFeatureStringValue(DisplaySettingsFeature feature, string value)
        {
            string old;
            if (_values.TryGetValue(feature.ToString(), out old) && old == value)
                return;
            _values[feature.ToString()] = value;
            HostRecords.Add("display", feature + " = " + value);
            if (!string.IsNullOrEmpty(_file))
                File.WriteAllLines(_file, _values.Select(v => v.Key + "=" + v.Value));
        }
    }
}
