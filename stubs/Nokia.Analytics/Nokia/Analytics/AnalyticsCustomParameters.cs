// Replaces the usage-analytics SDK's AnalyticsCustomParameters: name/value pairs sent with an event.
using System.Collections.Generic;

namespace Nokia.Analytics
{
    public class AnalyticsCustomParameters : Dictionary<string, object>
    {
    }
}
