// Replaces the partner controls' Microsoft.MobilePartner.Controls namespace: part 018 imports it but calls no type
// of it directly, so it holds only this marker, which keeps the namespace present.
namespace Microsoft.MobilePartner.Controls
{
    internal static class NamespaceDoc
    {
    }
}
