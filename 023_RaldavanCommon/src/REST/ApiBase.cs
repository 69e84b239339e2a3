/*
 * Base for API clients in which subclasses supply the HTTP transport, while this class keeps
 * default query parameters, optional logging to a TextWriter and a list of response times.
 * LogCommand and LogResult must be called in that order around a request, because they start and
 * stop a single timer shared by the instance. Each finished request appends one TimeSpan to
 * ResponseTimes. Writing anything needs a Logger and LoggingEnabled, and results and timings each
 * need their own flag as well.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Raldavan.Common.Service;

namespace Raldavan.Common.REST
{
    public abstract class ApiBase : IApi
    {
        public abstract string GetUrl(string relativePath, Dictionary<string, string> parameters);

        public abstract Task<string> GetAsync(string relativePath, Dictionary<string, string> parameters, Encoding encoding = null, IDictionary<string, string> httpHeaders = null);

        public abstract Task<string> PostAsync(string relativePath, Dictionary<string, string> parameters = null, Encoding encoding = null, IEnumerable<FileParameter> files = null, IDictionary<string,string> httpHeaders = null, Stream postBody = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 1500);

        public TextWriter Logger { get; set; }
        public bool LoggingEnabled { get; set; }

        public abstract Task<byte[]> GetDataAsync(string relativePath, Dictionary<string, string> parameters = null);
        public abstract Task<byte[]> PostDataAsync(string relativePath, Dictionary<string, string> parameters = null, IDictionary<string, string> httpHeaders = null, Stream postBody = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 1500);
        public abstract Task<string> RequestAsString(string url, ServiceRequestMethod method);
        public abstract string Get(string url);
        public abstract T Get<T>(string url);
        public List<TimeSpan> ResponseTimes { get; set; }
        public ApiBase()
        {

            DefaultQuery = new Dictionary<string, string>();
            ResponseTimes = new List<TimeSpan>();
        }

        private DateTime? requestStart = null;

        protected void StartRequest()
        {
            requestStart = DateTime.Now;
        }

        protected void EndRequest()
        {
            var requestEnd = DateTime.Now;
            // Value throws InvalidOperationException if this runs without a prior StartRequest, or
            // twice after one, since requestStart is reset to null below.
            var responseTime = requestEnd - requestStart.Value;

            ResponseTimes.Add(responseTime);
            // The time is written as whole milliseconds, so 12.9 ms is logged as "12 ms".
            if (Logger != null && LoggingEnabled && LogResponseTimes) Logger.WriteLine((long)responseTime.TotalMilliseconds + " ms");
            requestStart = null;
        }

        public Dictionary<string, string> DefaultQuery { get; set; }

        protected string LogCommand(string message)
        {
            StartRequest();
            if (Logger != null && LoggingEnabled && Logger != null && LoggingEnabled) Logger.WriteLine(message);
            return message;
        }

        protected string LogResult(string message)
        {
            EndRequest();
            if (Logger != null && LoggingEnabled && LogResults) Logger.WriteLine(message);
            return message;
        }

        public abstract bool EnableCompression { get; set; }

        public Dictionary<string, string> AppendDefaultParameters(Dictionary<string, string> parameters)
        {
            if (parameters == null) parameters = new Dictionary<string, string>();
            // With no defaults, the input itself is returned, not a copy, unlike the path below.
            if (DefaultQuery == null) return parameters;

            Dictionary<string, string> final = new Dictionary<string, string>(parameters);

            foreach (var kvp in DefaultQuery)
            {
                // The caller's dictionary is copied and left unchanged, and defaults fill only
                // keys that are missing or empty. For example, defaults {key:"k", lang:"en"} with
                // parameters {lang:"", q:"x"} give {lang:"en", q:"x", key:"k"}.
                if (final.ContainsKey(kvp.Key) == false || final[kvp.Key] == string.Empty)
                    final[kvp.Key] = kvp.Value;
            }
            return final;
        }

        protected static Dictionary<string, string> getShortParameters(Dictionary<string, string> parameters)
        {
            // Shortens values for logging: a value over 100 characters becomes its first 10 plus
            // "...", so a 150-character value logs as 13 characters, and shorter values pass
            // unchanged.
            return parameters.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Length > 100 ? kvp.Value.Substring(0, 10) + "..." : kvp.Value);
        }

        public bool LogResults { get; set; }

        public bool LogResponseTimes { get; set; }
    }
}
