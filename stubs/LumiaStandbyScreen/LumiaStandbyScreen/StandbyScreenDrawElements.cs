// Stands in for the phone's native LumiaStandbyScreen.StandbyScreenDrawElements: what the glance screen draws (bits of DrawElements).
namespace LumiaStandbyScreen
{
    [System.Flags]
    public enum StandbyScreenDrawElements
    {
        Clock = 1,
        Date = 2,
        AppStatus = 4,
        TopIndicators = 8,
        BottomIndicators = 16,
        VisualBackground = 32,
        AppGraphic = 64
    }
}
