// Stands in for the phone's native LumiaStandbyScreen.StandbyScreenSettings: the glance screen's settings.
using System.Windows.Media;

namespace LumiaStandbyScreen
{
    public sealed class StandbyScreenSettings
    {
        public StandbyScreenMode Mode { get; set; }
        public int SwitchOffTimeout { get; set; }
        public int DrawElements { get; set; }
        public bool ShowDetailedAppStatus { get; set; }
        public bool AlwaysOnInCharger { get; set; }
        public NightMode NightMode { get; set; }
        public Color? NightModeCustomColor { get; set; }
        public bool SwitchOffInNightMode { get; set; }
        public int NightModeStartHour { get; set; }
        public int NightModeStartMinute { get; set; }
        public int NightModeEndHour { get; set; }
        public int NightModeEndMinute { get; set; }
    }
}
