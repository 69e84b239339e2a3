// Stands in for the phone's System.Windows.Media.Matrix (Silverlight).
namespace System.Windows.Media
{
    public struct Matrix
    {
        private bool notIdentity;
        private double m11, m22;

        public Matrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY) : this()
        {
            notIdentity = true;
            this.m11 = m11; M12 = m12; M21 = m21; this.m22 = m22; OffsetX = offsetX; OffsetY = offsetY;
        }

        public static Matrix Identity { get { return new Matrix(1, 0, 0, 1, 0, 0); } }

        public double M11 { get { return notIdentity ? m11 : 1.0; } set { Ensure(); m11 = value; } }
        public double M12 { get; set; }
        public double M21 { get; set; }
        public double M22 { get { return notIdentity ? m22 : 1.0; } set { Ensure(); m22 = value; } }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        public bool IsIdentity { get { return M11 == 1 && M12 == 0 && M21 == 0 && M22 == 1 && OffsetX == 0 && OffsetY == 0; } }

        private void Ensure()
        {
            if (notIdentity) return;
            notIdentity = true; m11 = 1; m22 = 1;
        }

        public Point Transform(Point point)
        {
            return new Point(point.X * M11 + point.Y * M21 + OffsetX, point.X * M12 + point.Y * M22 + OffsetY);
        }

        internal static Matrix Multiply(Matrix a, Matrix b)
        {
            return new Matrix(
                a.M11 * b.M11 + a.M12 * b.M21, a.M11 * b.M12 + a.M12 * b.M22,
                a.M21 * b.M11 + a.M22 * b.M21, a.M21 * b.M12 + a.M22 * b.M22,
                a.OffsetX * b.M11 + a.OffsetY * b.M21 + b.OffsetX, a.OffsetX * b.M12 + a.OffsetY * b.M22 + b.OffsetY);
        }

        public static bool operator ==(Matrix a, Matrix b) { return a.M11 == b.M11 && a.M12 == b.M12 && a.M21 == b.M21 && a.M22 == b.M22 && a.OffsetX == b.OffsetX && a.OffsetY == b.OffsetY; }
        public static bool operator !=(Matrix a, Matrix b) { return !(a == b); }
        public override bool Equals(object o) { return o is Matrix && this == (Matrix)o; }
        public override int GetHashCode() { return M11.GetHashCode() ^ M12.GetHashCode() ^ M21.GetHashCode() ^ M22.GetHashCode() ^ OffsetX.GetHashCode() ^ OffsetY.GetHashCode(); }
    }
}
