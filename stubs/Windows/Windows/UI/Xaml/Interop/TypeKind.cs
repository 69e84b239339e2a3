// Stand-in for the phone's Windows.UI.Xaml.Interop.TypeKind (Windows Runtime XAML); present so the parts'
// using directive for this namespace resolves.
namespace Windows.UI.Xaml.Interop
{
    public enum TypeKind
    {
        Primitive = 0,
        Metadata = 1,
        Custom = 2
    }
}
