/*
 * Declares one asynchronous call that sends a named analytics event; properties default to null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telnezo.Services.MixPanel
{
    public interface IMixpanelService
    {
        Task SendEvent(string eventName, IDictionary<string, object> properties = null);
    }
}
