// Replaces Telerik's Telerik.Windows.Controls.SlideView.PanAndZoomImage: an image with its zoom factor and pan offset
// (nothing is drawn).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.SlideView
{
    public class PanAndZoomImage : Control
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(PanAndZoomImage), null);
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(PanAndZoomImage), new PropertyMetadata(1.0));
        public static readonly DependencyProperty PanProperty = DependencyProperty.Register("Pan", typeof(Point), typeof(PanAndZoomImage), new PropertyMetadata(new Point()));

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public double Zoom { get { return (double)GetValue(ZoomProperty); } set { SetValue(ZoomProperty, value); } }
        public Point Pan { get { return (Point)GetValue(PanProperty); } set { SetValue(PanProperty, value); } }
    }
}
