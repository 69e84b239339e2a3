/*
 * Static helpers that send info, warning and error text to the CETWLogging singleton. Each call
 * fetches the instance again and does nothing when it is null, so logging before the sink exists
 * is silently dropped instead of throwing.
 */
namespace SenseSettings
{
    using SenseSettingsPRT;
    public static class Logging
    {
        public static void LogInfo(string info)
        {
            if (CETWLogging.Instance() != null)
            {
                CETWLogging.Instance().LogInfo(info);
            }
        }

        public static void LogAnalytics(string info)
        {
            // Analytics text goes to the same info channel as LogInfo, so the two are
            // indistinguishable in the log.
            if (CETWLogging.Instance() != null)
            {
                CETWLogging.Instance().LogInfo(info);
            }
        }

        public static void LogWarning(string warning)
        {
            if (CETWLogging.Instance() != null)
            {
                CETWLogging.Instance().LogWarning(warning);
            }
        }

        public static void LogError(string error)
        {
            if (CETWLogging.Instance() != null)
            {
                CETWLogging.Instance().LogError(error);
            }
        }

        public static void LogError(string error, System.Exception exception)
        {
            if (CETWLogging.Instance() != null)
            {
                if (exception != null)
                {
                    // The message is only added when it is not blank. For example, "Load failed"
                    // with HResult -1 and message "Boom" becomes "Load failed HResult:-1
                    // Message:Boom". A null exception leaves the text unchanged.
                    error = error + " HResult:" + exception.HResult;
                    if (!string.IsNullOrWhiteSpace(exception.Message))
                    {
                        error = error + " Message:" + exception.Message;
                    }
                }
                CETWLogging.Instance().LogError(error);
            }
        }

    }
}
