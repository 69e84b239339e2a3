// Stands in for the phone's System.Windows.AssemblyPartCollection (Silverlight).
namespace System.Windows
{
    public sealed class AssemblyPartCollection : PresentationFrameworkCollection<AssemblyPart>
    {
        internal AssemblyPartCollection() { }
    }
}
