// Replaces the partner controls' Microsoft.MobilePartner.Controls.Panorama.PanoramaPanel: a panel of panorama sections
// laid side by side; ScrollValue is how far it is scrolled (nothing is drawn).
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.MobilePartner.Controls.Panorama
{
    public class PanoramaPanel : Panel
    {
        public static readonly DependencyProperty ScrollValueProperty =
            DependencyProperty.Register("ScrollValue", typeof(double), typeof(PanoramaPanel), new PropertyMetadata(0.0));

        public double ScrollValue
        {
            get { return (double)GetValue(ScrollValueProperty); }
            set { SetValue(ScrollValueProperty, value); }
        }
    }
}
