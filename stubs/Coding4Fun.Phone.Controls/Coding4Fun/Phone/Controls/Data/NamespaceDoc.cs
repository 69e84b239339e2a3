// Replaces Coding4Fun's Coding4Fun.Phone.Controls.Data namespace: the parts import it but call none of its helpers,
// so it holds only this marker, which keeps the namespace present.
namespace Coding4Fun.Phone.Controls.Data
{
    internal static class NamespaceDoc
    {
    }
}
