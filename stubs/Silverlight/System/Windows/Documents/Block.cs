// Stands in for the phone's System.Windows.Documents.Block (Silverlight).
namespace System.Windows.Documents
{
    public abstract class Block : TextElement
    {
        protected Block() { }

        public TextAlignment TextAlignment { get; set; }
        public double LineHeight { get; set; }
    }
}
