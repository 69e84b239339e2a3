// Stands in for the phone's Microsoft.Devices.CameraVideoBrushExtensions (Microsoft.Phone.dll): a video brush
// takes a camera or capture device as the source it paints from (no preview is drawn).
using System.Windows.Media;

namespace Microsoft.Devices
{
    public static class CameraVideoBrushExtensions
    {
        public static void SetSource(this VideoBrush brush, object source)
        {
            brush.SetSourceObject(source);
        }
    }
}
