// Stands in for the phone's System.Windows.Documents.Span (Silverlight): inlines grouped.
namespace System.Windows.Documents
{
    public class Span : Inline
    {
        private readonly InlineCollection inlines = new InlineCollection();

        public Span() { }

        public InlineCollection Inlines { get { return inlines; } }

        internal override string PlainText
        {
            get
            {
                System.Text.StringBuilder text = new System.Text.StringBuilder();
                foreach (Inline inline in inlines) text.Append(inline.PlainText);
                return text.ToString();
            }
        }
    }
}
