/*
 * Measures local wall-clock time elapsed since construction, for whatever asset the caller stores
 * in assetId.
 */
using System;

namespace LLDataManager
{
    public class LocateLatency
    {
        private DateTime locateTime;
        public long assetId;

        public LocateLatency()
        {
            this.locateTime = DateTime.Now;
        }

        public TimeSpan GetLatencyTime()
        {
            return DateTime.Now - locateTime;
        }
    }
}
