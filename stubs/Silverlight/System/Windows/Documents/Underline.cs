// Stands in for the phone's System.Windows.Documents.Underline (Silverlight).
namespace System.Windows.Documents
{
    public sealed class Underline : Span
    {
        public Underline() { }
    }
}
