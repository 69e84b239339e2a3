// Stands in for LuaJ's org.luaj.platform.CSharpPlatform: the phone's platform for the VM. Files are the app's
// content files (Application.GetResourceStream), else resources embedded in the app's assembly.
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using org.luaj.vm;

namespace org.luaj.platform
{
    public class CSharpPlatform : Platform
    {
        /// <summary>The app's assembly.</summary>
        public static Assembly entry;

        public CSharpPlatform(Assembly runtime)
        {
            entry = runtime;
        }

        public override string Name { get { return "WindowsPhone"; } }

        public override Stream openFile(string fileName)
        {
            System.Windows.Resources.StreamResourceInfo info = Application.GetResourceStream(new Uri(fileName, UriKind.Relative));
            if (info != null) return info.Stream;
            if (entry == null) return null;
            foreach (string name in entry.GetManifestResourceNames())
            {
                if (name.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase) || name == fileName) return entry.GetManifestResourceStream(name);
            }
            return null;
        }

        public override string getProperty(string propertyName)
        {
            return Environment.GetEnvironmentVariable(propertyName);
        }
    }
}
