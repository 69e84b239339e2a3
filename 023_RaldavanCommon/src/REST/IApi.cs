using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Text;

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

        TextWriter Logger { get; set; }
        bool LoggingEnabled { get; set; }
        bool LogResults { get; set; }
        bool EnableCompression { get; set; }

        /// <summary>
        /// Builds the full request URL from the relative path and query parameters.
        /// </summary>
        string GetUrl(string relativePath, Dictionary<string, string> parameters);
        Dictionary<string, string> AppendDefaultParameters(Dictionary<string, string> parameters);
    }
}
