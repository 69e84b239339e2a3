// Stands in for the phone's native LumiaStandbyScreen.PanelType: the display panel's kind.
namespace LumiaStandbyScreen
{
    public enum PanelType
    {
        Unknown,
        LCD,
        OLED
    }
}
