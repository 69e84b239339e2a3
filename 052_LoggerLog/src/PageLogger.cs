/*
 * Logger that keeps recent messages in one static buffer, newest first and capped near a fixed
 * length. After each write it pushes the whole buffer text to msgNotifier subscribers. In DEBUG
 * builds, each construction also opens a new append-mode file in isolated storage.
 * WriteToDebugFile writes to that file through the shared writer exposed as TW.
 */
namespace Logger.Log
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Text;
    using System.Threading;

    public class PageLogger : ILogger
    {
        public const string FILENAMEPREFIX = "DEBUG";
        private const int MAXLENGTH = 3000;
        private static MsgHandler notifier;
        private static StringBuilder logs = new StringBuilder();
        private static IsolatedStorageFile isf;
        private static IsolatedStorageFileStream isfs;
        private static TextWriter tw;

        /// <summary>
        /// Each accessor retries CompareExchange until no other thread swapped the delegate between
        /// its read and its write, so concurrent subscriptions are not lost.
        /// </summary>
        public static event MsgHandler msgNotifier
        {
            add
            {
                MsgHandler handler2;
                MsgHandler msgNotifier = PageLogger.notifier;
                do
                {
                    handler2 = msgNotifier;
                    MsgHandler handler3 = (MsgHandler) Delegate.Combine(handler2, value);
                    msgNotifier = Interlocked.CompareExchange<MsgHandler>(ref PageLogger.notifier, handler3, handler2);
                }
                while (msgNotifier != handler2);
            }
            remove
            {
                MsgHandler handler2;
                MsgHandler msgNotifier = PageLogger.notifier;
                do
                {
                    handler2 = msgNotifier;
                    MsgHandler handler3 = (MsgHandler) Delegate.Remove(handler2, value);
                    msgNotifier = Interlocked.CompareExchange<MsgHandler>(ref PageLogger.notifier, handler3, handler2);
                }
                while (msgNotifier != handler2);
            }
        }

        public PageLogger()
        {
            InitDebug();
            this.Register();
        }

        ~PageLogger()
        {
            this.Unregister();
        }

        [Conditional("DEBUG")]
        private static void InitDebug()
        {
            // The name is DEBUG_ followed by milliseconds since the Unix epoch in UTC.
            string path = "DEBUG_" + (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds * 1000.0;
            isf = IsolatedStorageFile.GetUserStoreForApplication();
            isfs = isf.OpenFile(path, FileMode.Append, FileAccess.Write, FileShare.Read);
            tw = new StreamWriter(isfs);
        }

        public override void WriteLog(string message)
        {
            // New text goes to the front, so trimming below cuts from the oldest end.
            logs.Insert(0, message + "\n");
            if (logs.Length > MAXLENGTH)
            {
                // Removes from index 3000 up to the final character. With a length of 3050 it
                // removes 49 characters, leaving 3001.
                logs.Remove(MAXLENGTH, logs.Length - 1 - MAXLENGTH);
            }
            if (notifier != null)
            {
                notifier(logs.ToString());
            }
        }

        [Conditional("DEBUG")]
        public static void WriteToDebugFile(string ReportValue)
        {
            tw.WriteLine(ReportValue);
        }

        public static TextWriter TW
        {
            get
            {
                return tw;
            }
        }

        public static string Logs
        {
            get
            {
                return logs.ToString();
            }
        }
    }
}
