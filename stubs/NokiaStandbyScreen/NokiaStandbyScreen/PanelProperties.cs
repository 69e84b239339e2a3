// Stands in for the standby screen SDK's PanelProperties: the display panel's size.
namespace NokiaStandbyScreen
{
    public struct PanelProperties
    {
        public uint PanelWidthPixels;
        public uint PanelHeightPixels;
        public uint PanelWidthMm;
        public uint PanelHeightMm;
    }
}
