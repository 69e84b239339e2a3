// Stands in for the phone's System.Windows.Shapes.Path (Silverlight).
using System.Windows.Media;

namespace System.Windows.Shapes
{
    public sealed class Path : Shape
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Geometry), typeof(Path), new PropertyMetadata(null));

        public Path() { }

        public Geometry Data { get { return (Geometry)GetValue(DataProperty); } set { SetValue(DataProperty, value); } }
    }
}
