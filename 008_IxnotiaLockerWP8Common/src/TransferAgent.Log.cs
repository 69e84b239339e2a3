using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;

namespace Ixnotia.Locker.WP8.Common
{
    public abstract partial class TransferAgent
    {
        /// <summary>
        /// The test log: when this file is in the app's isolated store, every line of the agents'
        /// log is also added to it, so a tester can read what an agent did and why it stopped.
        /// </summary>
        public const string LogFileName = "TransferAgent.log";

        private static readonly object LogFileLock = new object();

        public static string DateTimeNowLogTimestamp
        {
            get { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"); }
        }

        /// <summary>
        /// Whether the log file exists is looked up once (LogFileExists) and then kept.
        /// </summary>
        public static void LogForTest(string message)
        {
            Debug.WriteLine(message);
            lock (LogFileLock)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (LogFileExists == null)
                        LogFileExists = store.FileExists(LogFileName);
                    if (LogFileExists != true)
                        return;
                    using (var writer = new StreamWriter(store.OpenFile(LogFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)))
                        writer.WriteLine(message);
                }
            }
        }

        protected void Log(string message)
        {
            LogForTest(string.Format("{0}: {1} : {2}", AgentType, DateTimeNowLogTimestamp, message));
        }

        protected Task Log(Exception exception)
        {
            Log(string.Format("Exception {0}: {1}", exception.GetType().Name, exception));
            return Task.FromResult(0);
        }
    }
}
