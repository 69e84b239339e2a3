// Replaces ScreenSizeSupport's ZoomBox: holds content and the factor it is zoomed by (nothing is drawn).
using System.Windows;
using System.Windows.Controls;

namespace ScreenSizeSupport
{
    public class ZoomBox : ContentControl
    {
        public static readonly DependencyProperty ZoomFactorProperty =
            DependencyProperty.Register("ZoomFactor", typeof(double), typeof(ZoomBox), new PropertyMetadata(1.0));

        public double ZoomFactor
        {
            get { return (double)GetValue(ZoomFactorProperty); }
            set { SetValue(ZoomFactorProperty, value); }
        }
    }
}
