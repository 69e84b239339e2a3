// Stands in for the phone's native LumiaStandbyScreen.StandbyScreen: the glance screen service. Its state is the
// lines `Name=value` of the file that PHONE_GLANCE names: Features=Date,AppStatus,... (the APIFeature names the
// service supports), Panel=OLED|LCD, PanelWidthMm, PanelHeightMm, PanelWidthPixels, ServiceVersion=a.b.c.d, the
// glance settings by StandbyScreenSettings' names (Mode=Full, DrawElements=..., NightMode=Scheduled,
// NightModeCustomColor=#FFFF0000, NightModeStartHour=23, ...), the lock screen's (BackgroundProvider={guid},
// DetailedStatusSet=1, QuickStatusSet=1,0,0,0,0), Apps={guid}|Name;{guid}|Name (the apps that draw on the glance
// screen) and CurrentAppGraphicProvider={guid}. Without the file the service is not available. Settings written
// are saved into the file, and each changed one is recorded for the host as [glance] Name = value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using PhoneHostRuntime;

namespace LumiaStandbyScreen
{
    public sealed class StandbyScreen
    {
        private readonly string _file = Environment.GetEnvironmentVariable("PHONE_GLANCE");
        private readonly Dictionary<string, string> _state = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public StandbyScreen(Guid applicationGuid, string authenticationToken)
        {
            if (string.IsNullOrEmpty(_file) || !File.Exists(_file))
                throw new StandbyScreenNotAvailableException();
            foreach (string line in File.ReadAllLines(_file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) _state[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        public static Guid GetCurrentApplicationGuid()
        {
            return Guid.Empty;
        }

        public bool IsFeatureSupported(APIFeature feature)
        {
            return Get("Features").Split(',').Any(f => string.Equals(f.Trim(), feature.ToString(), StringComparison.OrdinalIgnoreCase));
        }

        public PanelType GetPanelType()
        {
            PanelType type;
            return Enum.TryParse(Get("Panel"), true, out type) ? type : PanelType.Unknown;
        }

        public StandbyScreenReturnCode GetPanelProperties(ref PanelProperties properties)
        {
            properties.PanelWidthMm = Number("PanelWidthMm");
            properties.PanelHeightMm = Number("PanelHeightMm");
            properties.PanelWidthPixels = Number("PanelWidthPixels");
            return StandbyScreenReturnCode.Okay;
        }

        public StandbyScreenReturnCode GetServiceVersion(out string version)
        {
            version = Get("ServiceVersion");
            return StandbyScreenReturnCode.Okay;
        }

        public StandbyScreenReturnCode GetStandbyScreenSettings(out StandbyScreenSettings settings)
        {
            settings = new StandbyScreenSettings();
            foreach (PropertyInfo property in typeof(StandbyScreenSettings).GetProperties())
            {
                if (_state.ContainsKey(property.Name))
                    property.SetValue(settings, Parse(property.PropertyType, Get(property.Name)));
            }
            return StandbyScreenReturnCode.Okay;
        }

        public StandbyScreenReturnCode SetStandbyScreenSettings(StandbyScreenSettings settings)
        {
            foreach (PropertyInfo property in typeof(StandbyScreenSettings).GetProperties())
            {
                object value = property.GetValue(settings);
                string text = value is bool ? ((bool)value ? "1" : "0") : Convert.ToString(value, CultureInfo.InvariantCulture);
                if (Get(property.Name) != text)
                    Set(property.Name, text);
            }
            return StandbyScreenReturnCode.Okay;
        }

        public StandbyScreenReturnCode GetLockScreenSettings(out LockScreenSettings settings)
        {
            settings = new LockScreenSettings
            {
                BackgroundProvider = ToGuid(Get("BackgroundProvider")),
                DetailedStatusSet = Get("DetailedStatusSet") == "1",
                QuickStatusSet = Get("QuickStatusSet").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim() == "1").ToArray()
            };
            return StandbyScreenReturnCode.Okay;
        }

        public IList<ContentProviderInfo> GetAppGraphicProviderList()
        {
            return Get("Apps").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Split('|'))
                .Select(a => new ContentProviderInfo { Guid = ToGuid(a[0]), Name = a.Length > 1 ? a[1].Trim() : string.Empty }).ToList();
        }

        public Guid GetCurrentAppGraphicProvider()
        {
            return ToGuid(Get("CurrentAppGraphicProvider"));
        }

        public StandbyScreenReturnCode SetCurrentAppGraphicProvider(Guid provider)
        {
            if (GetCurrentAppGraphicProvider() != provider)
                Set("CurrentAppGraphicProvider", provider.ToString("B"));
            return StandbyScreenReturnCode.Okay;
        }

        public StandbyScreenReturnCode SetCurrentBackgroundGraphicProvider(Guid provider)
        {
            Set("CurrentBackgroundGraphicProvider", provider.ToString("B"));
            return StandbyScreenReturnCode.Okay;
        }

        private string Get(string name)
        {
            string value;
            return _state.TryGetValue(name, out value) ? value : string.Empty;
        }

        private int Number(string name)
        {
            int value;
            return int.TryParse(Get(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private void Set(string name, string value)
        {
            _state[name] = value;
            HostRecords.Add("glance", name + " = " + value);
            File.WriteAllLines(_file, _state.Select(s => s.Key + "=" + s.Value));
        }

        private static Guid ToGuid(string text)
        {
            Guid value;
            return System.Guid.TryParse(text, out value) ? value : System.Guid.Empty;
        }

        private static object Parse(Type type, string text)
        {
            if (type == typeof(bool)) return text == "1";
            if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (text.Length != 9) return null;
            uint argb = uint.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return (Color?)Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
}
