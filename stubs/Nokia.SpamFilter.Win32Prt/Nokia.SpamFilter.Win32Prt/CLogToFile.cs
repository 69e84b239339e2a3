// Stands in for the native Nokia.SpamFilter.Win32Prt.CLogToFile: the spam filter's retail log file. A line is
// appended to LogFileName (a phone path, see CWin32Prt) when LogLevel reaches the line's level.
using System.IO;

namespace Nokia.SpamFilter.Win32Prt
{
    public enum ELogLevel
    {
        Off = 0,
        Error = 1,
        QuickInfo = 2,
        Info = 3,
        Verbose = 4
    }

    public static class CLogToFile
    {
        public static string LogFileName { get; set; }
        public static ELogLevel LogLevel { get; set; }

        public static void WriteLogError(string line) { Write(ELogLevel.Error, line); }
        public static void WriteLogQuickInfo(string line) { Write(ELogLevel.QuickInfo, line); }
        public static void WriteLogInfo(string line) { Write(ELogLevel.Info, line); }
        public static void WriteLogVerbose(string line) { Write(ELogLevel.Verbose, line); }

        private static void Write(ELogLevel level, string line)
        {
            if (LogLevel < level || string.IsNullOrEmpty(LogFileName)) return;
            try
            {
                File.AppendAllText(CWin32Prt.Local(LogFileName), line);
            }
            catch (IOException)
            {
            }
        }
    }
}
