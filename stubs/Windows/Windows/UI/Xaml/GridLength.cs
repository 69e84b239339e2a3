// Stand-in for the phone's Windows.UI.Xaml.GridLength (Windows Runtime XAML).
namespace Windows.UI.Xaml
{
    public struct GridLength
    {
        public GridLength(double pixels)
            : this(pixels, GridUnitType.Pixel)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
    }
}
