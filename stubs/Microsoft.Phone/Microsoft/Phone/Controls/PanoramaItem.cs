// Stands in for the phone's Microsoft.Phone.Controls.PanoramaItem (Microsoft.Phone.dll): one section of a
// Panorama, with its header; nothing is drawn.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class PanoramaItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(PanoramaItem), new PropertyMetadata(null));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }
}
