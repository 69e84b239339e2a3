// Stands in for the phone's System.Windows.FontStyles (Silverlight).
namespace System.Windows
{
    public static class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle(0); } }
        public static FontStyle Italic { get { return new FontStyle(2); } }
    }
}
