// Stands in for the phone's System.Windows.Media.MatrixTransform (Silverlight).
namespace System.Windows.Media
{
    public sealed class MatrixTransform : Transform
    {
        public static readonly DependencyProperty MatrixProperty = DependencyProperty.Register("Matrix", typeof(Matrix), typeof(MatrixTransform), new PropertyMetadata(Matrix.Identity));

        public MatrixTransform() { }

        public MatrixTransform(Matrix matrix) { Matrix = matrix; }

        public Matrix Matrix { get { return (Matrix)GetValue(MatrixProperty); } set { SetValue(MatrixProperty, value); } }

        internal override Matrix Value { get { return Matrix; } }
    }
}
