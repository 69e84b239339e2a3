using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Telnezo.Services.MixPanel
{
    /// <summary>The usage events (MixpanelEvents); no analytics service is reached here, so each is only traced.</summary>
    public class MixpanelService : IMixpanelService
    {
        public Task SendEvent(string eventName, IDictionary<string, object> properties = null)
        {
            Debug.WriteLine("[mixpanel] " + eventName + (properties == null ? string.Empty : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value))));
            return Task.CompletedTask;
        }
    }
}
