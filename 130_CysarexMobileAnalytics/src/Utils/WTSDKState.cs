/*
 * Holds the SDK's configuration object and a shutdown flag, both settable after construction.
 */
using System;

namespace Cysarex.Mobile.Analytics.Utils
{
    public class WTSDKState
    {
        private WTDCConfig _dconfig = null;
        /// <summary>
        /// Volatile, so a change made on one thread is seen by reads on other threads.
        /// </summary>
        private volatile bool _inShutdownMode = false;

        internal WTSDKState(WTDCConfig config) 
        {
            this.WTConfig = config;
        }

        public WTDCConfig WTConfig { get { return _dconfig; } set { _dconfig = value; }  }
        public Boolean inShutdownMode { get { return _inShutdownMode; } set { _inShutdownMode = value; } }
    }
}
