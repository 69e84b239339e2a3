// Stands in for the phone's native LumiaStandbyScreen.PanelProperties: the display panel's size.
namespace LumiaStandbyScreen
{
    public struct PanelProperties
    {
        public int PanelWidthMm;
        public int PanelHeightMm;
        public int PanelWidthPixels;
    }
}
