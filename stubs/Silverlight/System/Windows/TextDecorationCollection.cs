// Stands in for the phone's System.Windows.TextDecorationCollection (Silverlight).
namespace System.Windows
{
    public sealed class TextDecorationCollection
    {
        internal TextDecorationCollection() { }
    }
}
