using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace Alrovia.Foundation.IO
{
    /// <summary>
    /// The client's log: each entry, with its time and where it was written, is a line of ClientLog.txt in the
    /// isolated store.
    /// </summary>
    public class ClientLog
    {
        private const string LogFile = "ClientLog.txt";

        private static readonly ClientLog instance = new ClientLog();

        public static ClientLog GetInstance()
        {
            return instance;
        }

        public void AddLog(string message, string source)
        {
            lock (this)
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                using (StreamWriter writer = new StreamWriter(store.OpenFile(LogFile, FileMode.Append)))
                {
                    writer.WriteLine(DateTime.Now.ToString("s") + " " + source + ": " + message);
                }
            }
        }
    }
}
