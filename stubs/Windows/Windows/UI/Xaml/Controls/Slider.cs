// Stand-in for the phone's Windows.UI.Xaml.Controls.Slider (Windows Runtime XAML).
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;

namespace Windows.UI.Xaml.Controls
{
    public class Slider : RangeBase
    {
        public Slider()
        {
            Maximum = 100;
        }

        public IValueConverter ThumbToolTipValueConverter { get; set; }
    }
}
