// Stands in for the phone's resource lookup behind component URIs (Silverlight): "/Asm;component/Path.xaml"
// names an embedded resource of assembly Asm (written by the markup step under its path), an app-relative
// "/Path.xaml" one of the application's assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    internal static class XamlResources
    {
        internal const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>Splits a component URI's path into its assembly and the resource path inside it.</summary>
        internal static void Split(string path, Assembly defaultAssembly, out Assembly assembly, out string resourcePath)
        {
            string p = path.TrimStart('/');
            int marker = p.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (marker >= 0)
            {
                string name = p.Substring(0, marker);
                int semi = name.IndexOf(';');
                if (semi >= 0) name = name.Substring(0, semi);
                assembly = LoadAssembly(name);
                if (assembly == null) throw new FileNotFoundException("The assembly " + name + " of " + path + " is not there.");
                resourcePath = p.Substring(marker + ";component/".Length);
            }
            else
            {
                assembly = defaultAssembly;
                if (assembly == null) throw new InvalidOperationException("No application assembly to find " + path + " in.");
                resourcePath = p;
            }
        }

        internal static Assembly LoadAssembly(string name)
        {
            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (string.Equals(loaded.GetName().Name, name, StringComparison.OrdinalIgnoreCase)) return loaded;
            }
            try
            {
                return Assembly.Load(new AssemblyName(name));
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>The embedded resource at the path (compared without regard to case), or null.</summary>
        internal static Stream Open(Assembly assembly, string resourcePath)
        {
            string wanted = resourcePath.Replace('\\', '/').TrimStart('/');
            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (string.Equals(name, wanted, StringComparison.OrdinalIgnoreCase)) return assembly.GetManifestResourceStream(name);
            }
            return null;
        }

        internal static XElement LoadXaml(Assembly assembly, string resourcePath)
        {
            using (Stream stream = Open(assembly, resourcePath))
            {
                if (stream == null) return null;
                return XDocument.Load(stream, LoadOptions.PreserveWhitespace).Root;
            }
        }

        /// <summary>The x:Class of the XAML at the path, or null when there is no such XAML.</summary>
        internal static string ClassOf(Assembly assembly, string resourcePath)
        {
            XElement root = LoadXaml(assembly, resourcePath);
            return root == null ? null : (string)root.Attribute(XName.Get("Class", XamlNamespace));
        }

        /// <summary>A type by full name: in the assembly first, then in every loaded one.</summary>
        internal static Type FindType(Assembly assembly, string fullName)
        {
            Type type = assembly != null ? assembly.GetType(fullName, false) : null;
            if (type != null) return type;
            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = loaded.GetType(fullName, false);
                if (type != null) return type;
            }
            return null;
        }
    }
}
