// Replaces the usage-analytics SDK's UserTaskLogger: task events, kept and printed (AnalyticsRecorder).
using System.Linq;

namespace Nokia.Analytics
{
    public static class UserTaskLogger
    {
        public static void RecordEvent(string eventName, params DataField[] fields)
        {
            AnalyticsRecorder.Record("task", null, eventName, fields.ToDictionary(f => f.Name, f => (object)f.Value));
        }
    }
}
