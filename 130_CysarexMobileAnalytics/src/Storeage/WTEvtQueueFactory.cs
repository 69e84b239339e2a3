using System;
using Cysarex.Mobile.Analytics.Utils;

namespace Cysarex.Mobile.Analytics.Storeage
{
    public class WTEvtQueueFactory
    {

        public static WTEvtQueue getWTEvtQueueDataStore(WTSDKState dcsState, int queueVersion)
        {
            // The version is zero-padded to three digits. For example, 7 gives the path
            // "Cysarex/EvtQs/Q007".
            return new WTEvtQueue(dcsState, String.Format("{0:000}", queueVersion));
        }
    }
}
