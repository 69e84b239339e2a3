// Stands in for the phone's System.Windows.Documents.Bold (Silverlight).
namespace System.Windows.Documents
{
    public sealed class Bold : Span
    {
        public Bold() { }
    }
}
