/*
 * Running call count and summed response time for one URL, from which the average is derived each
 * time it is read.
 */
using System;


namespace Raldavan.Common.REST
{
    public class CallStatistics
    {
        public CallStatistics(string url)
        {
            Url = url;
            NumberOfCalls = 0;
            TotalResponseTime = TimeSpan.Zero;
        }

        public string Url { get; set; }
        public int NumberOfCalls { get; set; }
        public TimeSpan AverageResponseTime
        {
            get
            {
                // Example: 600 ms total over 3 calls gives 200 ms.
                return TimeSpan.FromMilliseconds(TotalResponseTime.TotalMilliseconds / NumberOfCalls);
            }
        }

        public TimeSpan TotalResponseTime { get; set; }
    }
}
