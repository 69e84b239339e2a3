// Stands in for the phone's shell: `PhoneHost <part folder | assembly path | assembly name> [start-uri]`
// starts the part's app, then reads one command a line from standard input (see Host).
using System;
using System.Collections;
using System.IO;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: PhoneHost <part folder | assembly path> [start-uri]");
                return 2;
            }
            // The app is the part: its data folder (and isolated store) is its own, unless PHONE_APP_NAME names another.
            string part = Host.LoadPart(args[0]).GetName().Name;
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PHONE_APP_NAME")))
                Environment.SetEnvironmentVariable("PHONE_APP_NAME", part);
            // The phone's absolute paths (C:\Data\...) land in the app's data folder: the host runs there. The files
            // that the settings name (and ./phone.reg) are the same files from there; without either, the registry
            // (which keeps what the app writes) is phone.reg in the app's data folder.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PHONE_REGISTRY")))
                Environment.SetEnvironmentVariable("PHONE_REGISTRY", "phone.reg");
            foreach (DictionaryEntry setting in Environment.GetEnvironmentVariables())
            {
                string name = (string)setting.Key, value = (string)setting.Value;
                if (name.StartsWith("PHONE_") && value.Length > 0 && (File.Exists(value) || Directory.Exists(value) || name == "PHONE_APPDATA"))
                    Environment.SetEnvironmentVariable(name, Path.GetFullPath(value));
            }
            string folder = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Windows.Storage.ApplicationData.Current.LocalFolder.Path));
            // The user's lines are read as they come (the phone's loop runs meanwhile).
            Host host = new Host { Input = new StreamReader(Console.OpenStandardInput()), Output = Console.Out, Folder = folder };
            Console.Write(host.Start(part, args.Length > 1 ? args[1] : null));
            string line;
            while (!host.Quit && (line = host.ReadLine()) != null)
            {
                Console.Write(host.Execute(line));
            }
            // The phone ends the app's process when the user leaves it, whatever threads the app still runs.
            Environment.Exit(0);
            return 0;
        }
    }
}
