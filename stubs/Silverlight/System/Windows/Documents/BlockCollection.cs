// Stands in for the phone's System.Windows.Documents.BlockCollection (Silverlight).
namespace System.Windows.Documents
{
    public sealed class BlockCollection : PresentationFrameworkCollection<Block>
    {
        internal BlockCollection() { }
    }
}
