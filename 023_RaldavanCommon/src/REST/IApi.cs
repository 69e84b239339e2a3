using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Text;
using Raldavan.Common.Service;

namespace Raldavan.Common.REST
{
    /// <summary>
    /// Contract for the web service client. DefaultQuery holds parameters that
    /// AppendDefaultParameters adds to every call.
    /// </summary>
    public interface IApi
    {
        Dictionary<string, string> DefaultQuery { get; }
        /// <summary>
        /// Durations of completed calls, which can be used to measure the service.
        /// </summary>
        List<TimeSpan> ResponseTimes { get; }

        Task<string> GetAsync(string relativePath, Dictionary<string, string> parameters = null, Encoding encoding = null, IDictionary<string, string> httpHeaders = null);
        Task<byte[]> GetDataAsync(string relativePath, Dictionary<string, string> parameters = null);
        /// <summary>
        /// The notification receives two byte counts and is called every notifyAfterBytes bytes.
        /// chunkTimeout defaults to 1500.
        /// </summary>
        Task<string> PostAsync(string relativePath, Dictionary<string, string> parameters = null, Encoding encoding = null,
            IEnumerable<FileParameter> files = null, IDictionary<string, string> httpHeaders = null, Stream postBody = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 1500);
        /// <summary>
        /// Posts the body as PostAsync does and returns the answer's bytes as they came, as
        /// GetDataAsync does.
        /// </summary>
        Task<byte[]> PostDataAsync(string relativePath, Dictionary<string, string> parameters = null,
            IDictionary<string, string> httpHeaders = null, Stream postBody = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 1500);

        TextWriter Logger { get; set; }
        bool LoggingEnabled { get; set; }
        bool LogResults { get; set; }
        bool EnableCompression { get; set; }

        /// <summary>
        /// Builds the full request URL from the relative path and query parameters.
        /// </summary>
        string GetUrl(string relativePath, Dictionary<string, string> parameters);
        Dictionary<string, string> AppendDefaultParameters(Dictionary<string, string> parameters);

        /// <summary>
        /// Sends a request to a full URL (as GetUrl builds it) and returns the answer's text.
        /// </summary>
        Task<string> RequestAsString(string url, ServiceRequestMethod method);
        /// <summary>
        /// Gets a full URL and returns the answer's text; blocks until it arrives.
        /// </summary>
        string Get(string url);
        /// <summary>
        /// Gets a full URL and reads its JSON answer as T; blocks until it arrives.
        /// </summary>
        T Get<T>(string url);
    }
}
