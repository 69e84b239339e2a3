// Stands in for the phone's System.Windows.Media.Transform (Silverlight): an affine transform given by its matrix.
namespace System.Windows.Media
{
    public abstract class Transform : GeneralTransform
    {
        internal abstract Matrix Value { get; }

        public override GeneralTransform Inverse
        {
            get
            {
                Matrix m = Value;
                double det = m.M11 * m.M22 - m.M12 * m.M21;
                if (det == 0) return null;
                Matrix inv = new Matrix(m.M22 / det, -m.M12 / det, -m.M21 / det, m.M11 / det,
                    (m.M21 * m.OffsetY - m.M22 * m.OffsetX) / det, (m.M12 * m.OffsetX - m.M11 * m.OffsetY) / det);
                return new MatrixTransform(inv);
            }
        }

        public override bool TryTransform(Point inPoint, out Point outPoint)
        {
            outPoint = Value.Transform(inPoint);
            return true;
        }

        public override Rect TransformBounds(Rect rect)
        {
            if (rect.IsEmpty) return rect;
            Matrix m = Value;
            Rect result = new Rect(m.Transform(new Point(rect.Left, rect.Top)), m.Transform(new Point(rect.Right, rect.Bottom)));
            result.Union(new Rect(m.Transform(new Point(rect.Right, rect.Top)), m.Transform(new Point(rect.Left, rect.Bottom))));
            return result;
        }
    }
}
