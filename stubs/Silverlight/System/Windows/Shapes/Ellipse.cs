// Stands in for the phone's System.Windows.Shapes.Ellipse (Silverlight).
namespace System.Windows.Shapes
{
    public sealed class Ellipse : Shape
    {
        public Ellipse() { Stretch = System.Windows.Media.Stretch.Fill; }
    }
}
