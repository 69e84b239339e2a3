// Stands in for the phone's System.Windows.AssemblyPart (Silverlight): one assembly of the application's package.
using System.IO;
using System.Reflection;

namespace System.Windows
{
    public sealed class AssemblyPart : DependencyObject
    {
        public AssemblyPart() { }

        /// <summary>The assembly's file name in the package, e.g. "App.dll".</summary>
        public string Source { get; set; }

        public Assembly Load(Stream assemblyStream)
        {
            MemoryStream copy = new MemoryStream();
            assemblyStream.CopyTo(copy);
            return Assembly.Load(copy.ToArray());
        }
    }
}
