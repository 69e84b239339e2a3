// Stands in for the phone's System.Windows.Documents.Paragraph (Silverlight): a block of inlines.
using System.Text;

namespace System.Windows.Documents
{
    public sealed class Paragraph : Block
    {
        private readonly InlineCollection inlines = new InlineCollection();

        public Paragraph() { }

        public InlineCollection Inlines { get { return inlines; } }

        internal override string PlainText
        {
            get
            {
                StringBuilder text = new StringBuilder();
                foreach (Inline inline in inlines) text.Append(inline.PlainText);
                return text.ToString();
            }
        }
    }
}
