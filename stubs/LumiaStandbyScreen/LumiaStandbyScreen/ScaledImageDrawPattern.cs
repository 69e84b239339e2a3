// Stands in for the phone's native LumiaStandbyScreen.ScaledImageDrawPattern: how a background image is drawn for the panel.
namespace LumiaStandbyScreen
{
    public enum ScaledImageDrawPattern
    {
        PanelDependant,
        Original,
        Dull
    }
}
