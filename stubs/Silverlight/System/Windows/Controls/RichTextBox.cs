// Stands in for the phone's System.Windows.Controls.RichTextBox (Silverlight): read-only rich text in Blocks.
using System.Text;
using System.Windows.Documents;

namespace System.Windows.Controls
{
    public class RichTextBox : Control
    {
        private readonly BlockCollection blocks = new BlockCollection();

        public RichTextBox() { }

        public BlockCollection Blocks { get { return blocks; } }
        public bool IsReadOnly { get; set; }
        public TextWrapping TextWrapping { get; set; }

        /// <summary>The blocks' text, a line each (for the host to show).</summary>
        public string PlainText
        {
            get
            {
                StringBuilder text = new StringBuilder();
                foreach (Block block in blocks)
                {
                    if (text.Length > 0) text.Append('\n');
                    text.Append(block.PlainText);
                }
                return text.ToString();
            }
        }
    }
}
