/*
 * Receives the map library's debug output and appends each message as a timestamped line to a log
 * file in isolated storage. The constructor registers the instance with a new Debug object, which
 * then calls PrintText for each message. A static named mutex serializes the file appends.
 */
namespace Drive.Services.Debug {
    using System;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Threading;
    using Nokia.NMAA;

    public class DebugContentHandler : IDebugContentHandler {
        public DebugContentHandler() {
            debug = new Debug();
            debug.SetContentHandler(this);
        }

        public void PrintText(DebugLevel level, int componentID, string text) {
            // Produces lines like "[14:03:07] [level  : 5] text": the level is left-aligned in 7
            // characters and the component ID right-aligned in 2.
            string output = string.Format("[{0:HH:mm:ss}] [{1,-7}:{2,2}] {3}", DateTime.Now, level, componentID, text);
            WriteToFile(output);
        }

        private void WriteToFile(string output) {
            try {
                mutex.WaitOne();
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication()) {
                    // Append mode creates the file if it is missing and adds to its end otherwise.
                    using (var isfs = new IsolatedStorageFileStream(NMAA_LOG_FILE, FileMode.Append, FileAccess.Write, isf)) {
                        using (var sw = new StreamWriter(isfs)) {
                            sw.WriteLine(output);
                        }
                    }
                }
            } finally {
                mutex.ReleaseMutex();
            }
        }
        
        private const string NMAA_LOG_FILE = "NmaaLog.txt";

        private Debug debug;
        /// <summary>
        /// A named mutex, so writers holding the same name take turns on the log file even from
        /// other threads or processes.
        /// </summary>
        private static Mutex mutex = new Mutex(false, "NmaaLog");
    }
}
