// Stands in for the phone's System.Windows.Data.RelativeSource (Silverlight).
namespace System.Windows.Data
{
    public class RelativeSource
    {
        public RelativeSource() { }

        public RelativeSource(RelativeSourceMode mode) { Mode = mode; }

        public RelativeSourceMode Mode { get; set; }
        public System.Type AncestorType { get; set; }
        public int AncestorLevel { get; set; }
    }
}
