/*
 * Named stopwatches for timing code. StartStopwatch ignores a name that is already running, and
 * StopStopwatch stops and discards it, so a name can be reused after stopping.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

namespace Platform
{
    public static class Tuning
    {
        /// <summary>
        /// Calls to both methods are removed from builds without the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        public static void StartStopwatch(string key)
        {
            if (_Stopwatches.ContainsKey(key)) return;

            _Stopwatches.Add(key, Stopwatch.StartNew());
        }

        [Conditional("DEBUG")]
        public static void StopStopwatch(string key)
        {
            if (!_Stopwatches.ContainsKey(key)) return;

            Stopwatch sw = _Stopwatches[key];
            sw.Stop();

            _Stopwatches.Remove(key);
            
        }

        private static Dictionary<string, Stopwatch> _Stopwatches = new Dictionary<string, Stopwatch>();
    }
}
