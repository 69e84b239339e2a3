// Stands in for the phone's System.Windows.Documents.Italic (Silverlight).
namespace System.Windows.Documents
{
    public sealed class Italic : Span
    {
        public Italic() { }
    }
}
