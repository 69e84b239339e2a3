// Stand-in for the phone's Windows.ApplicationModel.Package (Windows Runtime): the running app's package.
// Its name is the PHONE_APP_NAME environment variable when set, else the entry assembly's name;
// its installed location is PHONE_APP_DIR when set, else the program's base directory.
using System;
using System.IO;
using System.Reflection;
using Windows.Storage;

namespace Windows.ApplicationModel
{
    public sealed class Package
    {
        private static Package _current;

        internal Package(PackageId id, string installedPath)
        {
            Id = id;
            InstalledPath = installedPath;
        }

        public static Package Current
        {
            get
            {
                if (_current == null)
                {
                    Assembly app = Assembly.GetEntryAssembly();
                    string name = Environment.GetEnvironmentVariable("PHONE_APP_NAME");
                    if (string.IsNullOrEmpty(name))
                    {
                        name = app != null ? app.GetName().Name : "PhoneApp";
                    }
                    string dir = Environment.GetEnvironmentVariable("PHONE_APP_DIR");
                    if (string.IsNullOrEmpty(dir))
                    {
                        dir = AppContext.BaseDirectory;
                    }
                    Version version = app != null ? app.GetName().Version : new Version(1, 0, 0, 0);
                    _current = new Package(new PackageId(name, Environment.GetEnvironmentVariable("PHONE_APP_PRODUCTID") ?? Guid.Empty.ToString("B"), version), dir);
                }
                return _current;
            }
        }

        public PackageId Id { get; private set; }

        internal string InstalledPath { get; private set; }

        public StorageFolder InstalledLocation
        {
            get
            {
                // The phone's paths into the package separate folders by '\': each nested folder is also found by that name.
                EnumerationOptions nested = new EnumerationOptions { RecurseSubdirectories = true, AttributesToSkip = FileAttributes.ReparsePoint };
                foreach (string folder in Directory.EnumerateDirectories(InstalledPath, "*", nested))
                {
                    string link = Path.Combine(InstalledPath, Path.GetRelativePath(InstalledPath, folder).Replace(Path.DirectorySeparatorChar, '\\'));
                    if (link != folder && !Directory.Exists(link) && new FileInfo(link).LinkTarget == null) Directory.CreateSymbolicLink(link, folder);
                }
                return new StorageFolder(InstalledPath);
            }
        }

        // The phone would start the package's app with these arguments; here the launch is recorded.
        public void Launch(string parameters)
        {
            PhoneHostRuntime.WindowsRecords.Add("Launcher", "package " + Id.Name + " " + parameters);
        }
    }
}
