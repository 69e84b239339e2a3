using System;
using System.Diagnostics;

namespace TouchDisplaySettings
{
    /// <summary>
    /// The app's log: one line a message, with its level, to the debug output.
    /// </summary>
    public static class Logging
    {
        public static void LogInfo(string info)
        {
            Debug.WriteLine("[Info] " + info);
        }

        public static void LogWarning(string warning)
        {
            Debug.WriteLine("[Warning] " + warning);
        }

        public static void LogError(string error)
        {
            Debug.WriteLine("[Error] " + error);
        }

        public static void LogError(string error, Exception exception)
        {
            LogError(exception == null ? error : error + " Message:" + exception.Message);
        }
    }
}
