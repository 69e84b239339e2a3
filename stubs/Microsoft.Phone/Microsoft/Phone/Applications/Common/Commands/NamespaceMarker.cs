// Stands in for the phone's Microsoft.Phone.Applications.Common.Commands namespace, which a part names only
// in a using; none of its types is called, so this internal marker only makes the namespace exist.
namespace Microsoft.Phone.Applications.Common.Commands
{
    internal static class NamespaceMarker
    {
    }
}
