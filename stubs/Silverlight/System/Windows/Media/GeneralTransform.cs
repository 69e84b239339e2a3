// Stands in for the phone's System.Windows.Media.GeneralTransform (Silverlight).
namespace System.Windows.Media
{
    public abstract class GeneralTransform : DependencyObject
    {
        public abstract GeneralTransform Inverse { get; }

        public Point Transform(Point point)
        {
            Point result;
            if (!TryTransform(point, out result)) throw new InvalidOperationException("The transform cannot be applied.");
            return result;
        }

        public abstract bool TryTransform(Point inPoint, out Point outPoint);

        public abstract Rect TransformBounds(Rect rect);
    }
}
