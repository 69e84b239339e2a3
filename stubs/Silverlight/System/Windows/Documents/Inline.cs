// Stands in for the phone's System.Windows.Documents.Inline (Silverlight).
namespace System.Windows.Documents
{
    public abstract class Inline : TextElement
    {
        protected Inline() { }

        public TextDecorationCollection TextDecorations { get; set; }

        /// <summary>The collection the inline was put in last, told when the inline's text changes.</summary>
        internal InlineCollection Owner { get; set; }
    }
}
