/*
 * The four timed methods each hand their inner call to MeasureAsync, which awaits it, optionally
 * logs the elapsed milliseconds, and adds the time to a CallStatistics entry keyed by relative
 * path, creating that entry on first use. GetStatistics, ClearStatistics and ToString read or
 * reset that shared table. Logging settings, URL building, default parameters and query values are
 * forwarded to the wrapped api rather than tracked here.
 */
using Raldavan.Common.Drawing;
using Raldavan.Common.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections;
using System.Diagnostics;


namespace Raldavan.Common.REST
{
    /// <summary>
    /// Decorator over another IApi that times GetAsync, GetDataAsync, PostAsync and PostDataAsync per relative
    /// path, while every other member passes straight through.
    /// </summary>
    public class DiagnosticApi : IApi
    {
        private IApi api;
        /// <summary>
        /// Optional per-call sink that receives lines such as "orders - 42 ms". It is separate from
        /// the Logger TextWriter property, which belongs to the wrapped api.
        /// </summary>
        public Action<string> logger;
        /// <summary>
        /// Keyed by the relative path exactly as passed in, so calls with different parameters but
        /// the same path share one entry, while paths differing only in case get separate entries.
        /// </summary>
        private Dictionary<string, CallStatistics> statistics = new Dictionary<string, CallStatistics>();

        public DiagnosticApi(IApi api, Action<string> logger = null)
        {
            this.api = api;
            this.logger = logger;
        }

        public Dictionary<string, string> DefaultQuery { get { return api.DefaultQuery; } }
        public List<TimeSpan> ResponseTimes { get { return api.ResponseTimes; } }

        public event Action<string> Call;

        public async Task<string> GetAsync(string relativePath, Dictionary<string, string> parameters = null, Encoding encoding = null, IDictionary<string, string> httpHeaders = null)
        {
            return await MeasureAsync(async () => await api.GetAsync(relativePath, parameters, encoding, httpHeaders), relativePath);
        }

        public async Task<byte[]> GetDataAsync(string relativePath, Dictionary<string, string> parameters = null)
        {
            return await MeasureAsync(() => api.GetDataAsync(relativePath, parameters), relativePath);
        }

        public async Task<string> PostAsync(string relativePath, Dictionary<string, string> parameters = null, Encoding encoding = null, IEnumerable<Drawing.FileParameter> files = null, IDictionary<string, string> httpHeaders = null, Stream postBody = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 1500)
        {
            return await MeasureAsync(() => api.PostAsync(relativePath, parameters, encoding, files, httpHeaders, postBody, notifyAfterBytes, notification, chunkTimeout), relativePath);
        }

        public async Task<byte[]> PostDataAsync(string relativePath, Dictionary<string, string> parameters = null, IDictionary<string, string> httpHeaders = null, Stream postBody = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 1500)
        {
            return await MeasureAsync(() => api.PostDataAsync(relativePath, parameters, httpHeaders, postBody, notifyAfterBytes, notification, chunkTimeout), relativePath);
        }

        private async Task<T> MeasureAsync<T>(Func<Task<T>> call, string path)
        {
            // The timing covers the whole awaited call. If the call throws, the exception
            // propagates before anything is logged or recorded, so failed calls are not counted.
            var timer = Stopwatch.StartNew();
            var result = await call();
            timer.Stop();
            if (logger != null) logger(string.Format("{0} - {1} ms", path, timer.ElapsedMilliseconds));
            // A null result from the Get extension is treated as the first call for this path.
            var stat = statistics.Get(path);
            if (stat == null)
            {
                stat = new CallStatistics(path);
                statistics[path] = stat;
            }
            // The entry is updated in place, so dictionaries already returned by GetStatistics see
            // this change as well.
            stat.TotalResponseTime += timer.Elapsed;
            stat.NumberOfCalls += 1;
            return result;
        }

        #region IApi Members

        public TextWriter Logger
        {
            get
            {
                return api.Logger;
            }
            set
            {
                api.Logger = value;
            }
        }

        public bool LoggingEnabled
        {
            get
            {
                return api.LoggingEnabled;
            }
            set
            {
                api.LoggingEnabled = value;
            }
        }

        public bool LogResults
        {
            get
            {
                return api.LogResults;
            }
            set
            {
                api.LogResults = value;
            }
        }

        public string GetUrl(string relativePath, Dictionary<string, string> parameters)
        {
            return api.GetUrl(relativePath, parameters);
        }

        #endregion

        public Dictionary<string, string> AppendDefaultParameters(Dictionary<string, string> parameters)
        {
            return api.AppendDefaultParameters(parameters);
        }

        public Dictionary<string, CallStatistics> GetStatistics()
        {
            // Copies the dictionary so that callers can enumerate or edit it without touching the
            // internal table. The CallStatistics values are the same objects, so later calls still
            // update them.
            return statistics.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        public void ClearStatistics()
        {
            statistics.Clear();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine(new string('=', 100));

            // Slowest average first: a path averaging 300 ms is listed before one averaging 120
            // ms. There is one line per path between two rules of 100 '=' characters.
            foreach (var kvp in GetStatistics().OrderByDescending(kvp => kvp.Value.AverageResponseTime))
            {
                sb.AppendLine("{0} | Average response time: {1} | Number of calls: {2}", kvp.Key, kvp.Value.AverageResponseTime, kvp.Value.NumberOfCalls);
            }

            sb.AppendLine(new string('=', 100));

            return sb.ToString();
        }


        /// <summary>
        /// This property is not forwarded. Both the getter and the setter throw
        /// NotSupportedException.
        /// </summary>
        public bool EnableCompression {
            get {
                throw new NotSupportedException();
            }
            set {
                throw new NotSupportedException();
            }
        }


        public Dictionary<string, int> GetInstrumentationCounts() {
            // Counts come only from a wrapped ReliableWebApi. Any other inner api yields null,
            // including another DiagnosticApi that itself wraps one.
            if (api is ReliableWebApi) {
                return (api as ReliableWebApi).GetInstrumentationCounts();
            }
            return null;
        }
    }
}
