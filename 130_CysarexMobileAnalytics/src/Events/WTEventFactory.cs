/*
 * Creates a new WTEvent whose Data is a new WTNameValueDictionary, so no two events share a store.
 */
using Cysarex.Mobile.Analytics.Utils;
using Cysarex.Mobile.Analytics.Events.WP7;

namespace Cysarex.Mobile.Analytics.Events
{
    public class WTEventFactory
    {
        public WTEvent createWTEvent()
        {
            return new WTEvent
            {
                Data = new WTNameValueDictionary()
            };
        }

    }
}
