/*
 * Routes log messages to the CETWLogging instance; both error overloads also pass the error to
 * AppAnalytics first, which records it only once its log handle exists.
 */
using System;

namespace Nokia.StandbySettings.Model
{
    public static class Logging
    {
        public static void LogInfo(string info)
        {
            GlanceWinPRT.CETWLogging.Instance().LogInfo(info);
        }
        public static void LogWarning(string warning)
        {
            GlanceWinPRT.CETWLogging.Instance().LogWarning(warning);
        }
        public static void LogError(string error)
        {
            AppAnalytics.Instance.LogError(error);
            GlanceWinPRT.CETWLogging.Instance().LogError(error);
        }
        public static void LogError(string error, Exception exception)
        {
            AppAnalytics.Instance.LogException(error, exception);
            if (exception != null)
            {
                // The error text gets only the parts that carry information: "Failed" with HResult
                // -5 and message "Denied" becomes "Failed HResult:-5 Message:Denied", while a zero
                // HResult or blank message adds nothing.
                if (exception.HResult != 0)
                {
                    error = error + " HResult:" + exception.HResult.ToString();
                }
                if (!string.IsNullOrWhiteSpace(exception.Message))
                {
                    error = error + " Message:" + exception.Message;
                }
            }
            GlanceWinPRT.CETWLogging.Instance().LogError(error);
        }
    }
}
