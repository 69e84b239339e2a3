// Replaces the usage-analytics SDK's NacEventType: the kinds of event.
namespace Nokia.Analytics
{
    public enum NacEventType
    {
        ActivityEvent,
        ErrorEvent
    }
}
