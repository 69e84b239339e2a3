// Stands in for the phone's native ServiceUpdaterComponent.EtwLogging: the service updater's event-tracing
// provider, the same one as ServiceUpdaterPRT's (events go to the trace listeners); each event is also recorded
// for the host to print as [trace] LEVEL message, as the phone's trace log shows it.
using PhoneHostRuntime;

namespace ServiceUpdaterComponent
{
    public sealed class EtwLogging
    {
        private static readonly EtwLogging instance = new EtwLogging();

        private EtwLogging()
        {
        }

        public static EtwLogging Instance()
        {
            return instance;
        }

        public void LogInfo(string message)
        {
            ServiceUpdaterPRT.EtwLogging.Instance().LogInfo(message);
            HostRecords.Add("trace", "Info " + message);
        }

        public void LogWarning(string message)
        {
            ServiceUpdaterPRT.EtwLogging.Instance().LogWarning(message);
            HostRecords.Add("trace", "Warning " + message);
        }

        public void LogError(string message)
        {
            ServiceUpdaterPRT.EtwLogging.Instance().LogError(message);
            HostRecords.Add("trace", "Error " + message);
        }
    }
}
