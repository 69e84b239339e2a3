// Stands in for the phone's System.Windows.Media.TransformGroup (Silverlight): its children applied in order.
namespace System.Windows.Media
{
    public sealed class TransformGroup : Transform
    {
        private readonly TransformCollection children = new TransformCollection();

        public TransformCollection Children { get { return children; } }

        internal override Matrix Value
        {
            get
            {
                Matrix m = Matrix.Identity;
                foreach (Transform t in children) m = Matrix.Multiply(m, t.Value);
                return m;
            }
        }
    }
}
