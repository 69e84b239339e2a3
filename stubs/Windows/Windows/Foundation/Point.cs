// Stand-in for the phone's Windows.Foundation.Point (Windows Runtime).
namespace Windows.Foundation
{
    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public override string ToString()
        {
            return X + "," + Y;
        }
    }
}
