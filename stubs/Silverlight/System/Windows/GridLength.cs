// Stands in for the phone's System.Windows.GridLength (Silverlight).
using System.Globalization;

namespace System.Windows
{
    public struct GridLength
    {
        private readonly double value;
        private readonly GridUnitType unitType;

        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }

        public GridLength(double value, GridUnitType type)
        {
            this.value = value;
            unitType = type;
        }

        public static GridLength Auto { get { return new GridLength(1.0, GridUnitType.Auto); } }
        public double Value { get { return unitType == GridUnitType.Auto ? 1.0 : value; } }
        public GridUnitType GridUnitType { get { return unitType; } }
        public bool IsAbsolute { get { return unitType == GridUnitType.Pixel; } }
        public bool IsAuto { get { return unitType == GridUnitType.Auto; } }
        public bool IsStar { get { return unitType == GridUnitType.Star; } }

        public static bool operator ==(GridLength a, GridLength b) { return a.unitType == b.unitType && a.Value == b.Value; }
        public static bool operator !=(GridLength a, GridLength b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is GridLength && this == (GridLength)obj; }
        public override int GetHashCode() { return Value.GetHashCode() ^ unitType.GetHashCode(); }

        public override string ToString()
        {
            if (unitType == GridUnitType.Auto) return "Auto";
            if (unitType == GridUnitType.Star) return value == 1.0 ? "*" : value.ToString(CultureInfo.InvariantCulture) + "*";
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
