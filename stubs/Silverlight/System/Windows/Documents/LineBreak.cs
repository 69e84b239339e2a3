// Stands in for the phone's System.Windows.Documents.LineBreak (Silverlight).
namespace System.Windows.Documents
{
    public sealed class LineBreak : Inline
    {
        public LineBreak() { }

        internal override string PlainText { get { return "\n"; } }
    }
}
