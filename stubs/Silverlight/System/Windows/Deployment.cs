// Stands in for the phone's System.Windows.Deployment (Silverlight): the running application's deployment, whose
// Dispatcher is the host loop's.
namespace System.Windows
{
    public sealed class Deployment : DependencyObject
    {
        private static readonly Deployment current = new Deployment();

        private readonly AssemblyPartCollection parts = new AssemblyPartCollection();

        public Deployment() { }

        /// <summary>The assemblies of the application's package; the host fills it when it loads the application.</summary>
        public AssemblyPartCollection Parts { get { return parts; } }

        public static Deployment Current { get { return current; } }

        /// <summary>The running application's entry assembly name, as the host set it.</summary>
        public string EntryPointAssembly { get; set; }
        public string EntryPointType { get; set; }
        public string RuntimeVersion { get { return "4.7.50308.0"; } }
    }
}
