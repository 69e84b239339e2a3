// Stands in for the phone's Microsoft.Phone.Controls.SupportedPageOrientation (Microsoft.Phone.dll).
namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation
    {
        Portrait = 1,
        Landscape = 2,
        PortraitOrLandscape = 3
    }
}
