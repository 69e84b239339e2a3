// Stands in for the phone's System.Windows.FontWeight (Silverlight).
namespace System.Windows
{
    public struct FontWeight
    {
        internal FontWeight(int weight, string name) : this() { Weight = weight; Name = name; }

        internal int Weight { get; private set; }
        private string Name { get; set; }

        public static bool operator ==(FontWeight a, FontWeight b) { return a.Weight == b.Weight; }
        public static bool operator !=(FontWeight a, FontWeight b) { return a.Weight != b.Weight; }
        public override bool Equals(object obj) { return obj is FontWeight && this == (FontWeight)obj; }
        public override int GetHashCode() { return Weight; }
        public override string ToString() { return Name ?? Weight.ToString(); }
    }
}
