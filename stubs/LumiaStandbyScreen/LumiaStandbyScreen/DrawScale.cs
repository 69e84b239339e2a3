// Stands in for the phone's native LumiaStandbyScreen.DrawScale: the scale a background image is drawn at.
namespace LumiaStandbyScreen
{
    public enum DrawScale
    {
        Full,
        Oled
    }
}
