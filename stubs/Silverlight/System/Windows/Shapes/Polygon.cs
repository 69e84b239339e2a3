// Stands in for the phone's System.Windows.Shapes.Polygon (Silverlight).
using System.Windows.Media;

namespace System.Windows.Shapes
{
    public sealed class Polygon : Shape
    {
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(PointCollection), typeof(Polygon), new PropertyMetadata(null));

        public Polygon() { Points = new PointCollection(); }

        public PointCollection Points { get { return (PointCollection)GetValue(PointsProperty); } set { SetValue(PointsProperty, value); } }
    }
}
