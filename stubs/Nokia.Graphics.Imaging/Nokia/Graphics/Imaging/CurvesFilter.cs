// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.CurvesFilter (not served): each colour channel through its curve.
namespace Nokia.Graphics.Imaging
{
    public sealed class CurvesFilter : FilterBase
    {
        public CurvesFilter()
            : this(new Curve())
        {
        }

        public CurvesFilter(Curve curve)
            : this(curve, curve, curve)
        {
        }

        public CurvesFilter(Curve red, Curve green, Curve blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public Curve Red { get; set; }

        public Curve Green { get; set; }

        public Curve Blue { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            double[] red = Red.Table(), green = Green.Table(), blue = Blue.Table();
            return PixelMath.Map(image, (r, g, b) => System.Tuple.Create(red[(int)r], green[(int)g], blue[(int)b]));
        }
    }
}
