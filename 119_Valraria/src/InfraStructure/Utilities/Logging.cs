using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;

namespace Valraria.InfraStructure.Utilities
{
    /// <summary>
    /// The app's logs: the error and system logs are text files in isolated storage (a line a
    /// message, timestamped), read back whole; the debug log goes to the debug output only.
    /// </summary>
    public sealed class Logging : ILogging
    {
        private const string AppErrorLogFile = "AppErrorLog.txt";
        private const string SystemLogFile = "SystemLog.txt";
        private static readonly Logging instance = new Logging();
        private readonly object gate = new object();

        public static Logging Instance
        {
            get { return instance; }
        }

        public void PrintToAppErrorLog(Exception ex)
        {
            PrintToAppErrorLog(ex == null ? string.Empty : ex.ToString());
        }

        public void PrintToAppErrorLog(string err)
        {
            Append(AppErrorLogFile, err);
        }

        public void PrintToSystemLog(string msg)
        {
            Append(SystemLogFile, msg);
        }

        public void PrintToDebugLog(string msg)
        {
            Debug.WriteLine(msg);
        }

        public string GetAppErrorLogContent()
        {
            return Read(AppErrorLogFile);
        }

        public string GetSystemLogContent()
        {
            return Read(SystemLogFile);
        }

        private void Append(string file, string text)
        {
            Debug.WriteLine(text);
            lock (gate)
            {
                try
                {
                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    using (var writer = new StreamWriter(store.OpenFile(file, FileMode.Append)))
                    {
                        writer.WriteLine(DateTime.Now.ToString("s", CultureInfo.InvariantCulture) + " " + text);
                    }
                }
                catch (IOException)
                {
                    // The log is best effort: a message that cannot be written is only seen in the debug output.
                }
            }
        }

        private string Read(string file)
        {
            lock (gate)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.FileExists(file))
                    {
                        return string.Empty;
                    }
                    using (var reader = new StreamReader(store.OpenFile(file, FileMode.Open)))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }
    }
}
