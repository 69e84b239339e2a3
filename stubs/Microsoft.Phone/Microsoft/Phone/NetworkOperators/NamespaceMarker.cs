// Stands in for the phone's Microsoft.Phone.NetworkOperators namespace (Microsoft.Phone.dll), which a part
// names only in a using; none of its types is called, so this internal marker only makes the namespace exist.
namespace Microsoft.Phone.NetworkOperators
{
    internal static class NamespaceMarker
    {
    }
}
