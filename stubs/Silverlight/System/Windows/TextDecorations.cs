// Stands in for the phone's System.Windows.TextDecorations (Silverlight).
namespace System.Windows
{
    public static class TextDecorations
    {
        private static readonly TextDecorationCollection underline = new TextDecorationCollection();

        public static TextDecorationCollection Underline { get { return underline; } }
    }
}
