// Replaces Telerik's Telerik.Windows.Controls.Primitives namespace: part 135 imports it but calls none of its types,
// so it holds only this marker, which keeps the namespace present.
namespace Telerik.Windows.Controls.Primitives
{
    internal static class NamespaceDoc
    {
    }
}
