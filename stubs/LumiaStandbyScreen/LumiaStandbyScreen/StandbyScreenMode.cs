// Stands in for the phone's native LumiaStandbyScreen.StandbyScreenMode: when the glance screen shows; the older
// names (Always, AlwaysWhenCharging, AlwaysForXSec) stand for the same modes.
namespace LumiaStandbyScreen
{
    public enum StandbyScreenMode
    {
        Off = 0,
        Quick = 1,
        AlwaysWhenCharging = 1,
        Full = 2,
        AlwaysForXSec = 2,
        AlwaysOn = 3,
        Always = 3
    }
}
