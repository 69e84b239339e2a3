// Stands in for the phone's native LumiaStandbyScreen.NightMode: whether night mode is off or kept to its hours.
namespace LumiaStandbyScreen
{
    public enum NightMode
    {
        Off,
        Scheduled
    }
}
