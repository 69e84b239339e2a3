// Stands in for the standby screen SDK's StandbyScreenSettings: the screen's mode.
namespace NokiaStandbyScreen
{
    public struct StandbyScreenSettings
    {
        public StandbyScreenMode Mode;
    }
}
