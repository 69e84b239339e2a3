// Stands in for the phone's System.Windows.Application (Silverlight): the running application, its
// resources and lifetime objects (filled from App.xaml by LoadComponent), its root visual, and
// Terminate (recorded for the host). LoadComponent builds the XAML a component URI names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Resources;
using System.Xml.Linq;
using PhoneHostRuntime;

[assembly: InternalsVisibleTo("PhoneHost")]
[assembly: InternalsVisibleTo("Microsoft.Phone")]
[assembly: InternalsVisibleTo("NokiaStandbyScreen")]

namespace System.Windows
{
    public class Application
    {
        private static Assembly startAssembly;
        private readonly List<object> lifetimeObjects = new List<object>();
        private readonly SilverlightHost host = new SilverlightHost();

        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
        }

        public static Application Current { get; private set; }

        /// <summary>The assembly that app-relative URIs ("/MainPage.xaml") name: set by the host, else the application's.</summary>
        internal static Assembly StartAssembly
        {
            get
            {
                if (startAssembly != null) return startAssembly;
                return Current != null && Current.GetType() != typeof(Application) ? Current.GetType().Assembly : null;
            }
            set { startAssembly = value; }
        }

        private UIElement rootVisual;

        public ResourceDictionary Resources { get; set; }

        public IList ApplicationLifetimeObjects { get { return lifetimeObjects; } }

        /// <summary>What the app shows: once set, it is in the live tree, and Loaded is raised on it.</summary>
        public UIElement RootVisual
        {
            get { return rootVisual; }
            set
            {
                rootVisual = value;
                FrameworkElement element = value as FrameworkElement;
                if (element != null) element.RaiseLoaded();
            }
        }

        public SilverlightHost Host { get { return host; } }

        /// <summary>Set once Terminate was called.</summary>
        internal bool IsTerminated { get; private set; }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public void Terminate()
        {
            IsTerminated = true;
            HostRecords.Add("app", "Terminate");
        }

        /// <summary>Starts the application's services (its lifetime objects that are services, in order), then raises Startup.</summary>
        internal void RaiseStartup()
        {
            foreach (IApplicationService service in new ArrayList(lifetimeObjects).OfType<IApplicationService>()) service.StartService(new ApplicationServiceContext());
            if (Startup != null) Startup(this, new StartupEventArgs());
        }

        /// <summary>Raises Exit, then stops the application's services.</summary>
        internal void RaiseExit()
        {
            if (Exit != null) Exit(this, EventArgs.Empty);
            foreach (IApplicationService service in new ArrayList(lifetimeObjects).OfType<IApplicationService>()) service.StopService();
        }

        /// <summary>Tells the application of an exception nobody caught; true when a handler marked it handled.</summary>
        internal bool RaiseUnhandledException(Exception e)
        {
            HostRecords.Add("exception", e.GetType().Name + ": " + e.Message);
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(e, false);
            if (UnhandledException != null) UnhandledException(this, args);
            return args.Handled;
        }

        /// <summary>Builds the XAML that the URI ("/Asm;component/Path.xaml") names into the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            if (component == null) throw new ArgumentNullException("component");
            if (resourceLocator == null) throw new ArgumentNullException("resourceLocator");
            Assembly assembly;
            string path;
            XamlResources.Split(resourceLocator.OriginalString, StartAssembly ?? component.GetType().Assembly, out assembly, out path);
            XElement root = XamlResources.LoadXaml(assembly, path);
            if (root == null) throw new IOException("No XAML at " + resourceLocator.OriginalString + ".");
            XamlLoader.Load(root, component, assembly);
        }

        /// <summary>The embedded resource ("/Asm;component/Path") or, for an app-relative URI, the application's resource or content file.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            if (uriResource == null) throw new ArgumentNullException("uriResource");
            string path = uriResource.OriginalString;
            Assembly assembly;
            string resourcePath;
            XamlResources.Split(path, StartAssembly, out assembly, out resourcePath);
            Stream stream = XamlResources.Open(assembly, resourcePath);
            // An agent runs in its app's package (PHONE_APP_NAME names the app): the app's resources are the package's.
            string app = Environment.GetEnvironmentVariable("PHONE_APP_NAME");
            if (stream == null && assembly == StartAssembly && !string.IsNullOrEmpty(app) && XamlResources.LoadAssembly(app) != null)
                stream = XamlResources.Open(XamlResources.LoadAssembly(app), resourcePath);
            if (stream == null)
            {
                // The app package's content files: in its folder (PHONE_APP_DIR), beside the assembly, else in the program's
                // folder (the phone's '\' separates folders).
                resourcePath = resourcePath.Replace('\\', Path.DirectorySeparatorChar);
                string file = new[] { Environment.GetEnvironmentVariable("PHONE_APP_DIR"), Path.GetDirectoryName(assembly.Location), AppContext.BaseDirectory }
                    .Where(folder => !string.IsNullOrEmpty(folder)).Select(folder => Path.Combine(folder, resourcePath)).FirstOrDefault(File.Exists);
                if (file == null) return null;
                stream = File.OpenRead(file);
            }
            return new StreamResourceInfo(stream, null);
        }
    }
}
