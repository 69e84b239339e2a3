// Stands in for the phone's Microsoft.Phone.Controls.PivotItem (Microsoft.Phone.dll): one page of a Pivot,
// with its header; nothing is drawn.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class PivotItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(PivotItem), new PropertyMetadata(null));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }
}
