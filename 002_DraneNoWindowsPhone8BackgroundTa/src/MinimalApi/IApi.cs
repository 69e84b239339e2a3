/*
 * Declares the client contract for the web service and a shared base that keeps the default query,
 * response times and logging switches. A subclass is expected to call LogCommand as it sends a
 * request and LogResult when the answer arrives. The first call starts a timer and the second
 * records the elapsed time, so the two must be paired in that order. Parameters pass through
 * AppendDefaultParameters, which merges in DefaultQuery. Failures surface as APIException, or its
 * generic form that also carries a typed error object.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.Linq;

using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
    /// <summary>
    /// The web service client that the sub APIs call; DefaultQuery holds parameters added to every call.
    /// </summary>
    public interface IApi
    {
        Dictionary<string, string> DefaultQuery { get; }
        List<TimeSpan> ResponseTimes { get; }
        TextWriter Logger { get; set; }
        bool LoggingEnabled { get; set; }
        bool LogResults { get; set; }
        bool EnableCompression { get; set; }

        Task<string> GetAsync(string relativePath, Dictionary<string, string> parameters, Encoding encoding = null, IDictionary<string, string> httpHeaders = null);
        Task<byte[]> GetDataAsync(string relativePath, Dictionary<string, string> parameters = null);
        Task<string> PostAsync(string relativePath, Dictionary<string, string> parameters = null, Encoding encoding = null, IEnumerable<FileParameter> files = null,
            IDictionary<string, string> httpHeaders = null, Stream postBody = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 1500);
        string GetUrl(string relativePath, Dictionary<string, string> parameters);
        Dictionary<string, string> AppendDefaultParameters(Dictionary<string, string> parameters);
    }

    /// <summary>
    /// Subclasses supply the transport (GetUrl, GetAsync, PostAsync, GetDataAsync, compression).
    /// This class only handles timing, logging and merging parameters.
    /// </summary>
    public abstract class ApiBase : IApi
    {
        /// <summary>
        /// Holds the start time of the request in flight. It is null when no request is being
        /// timed.
        /// </summary>
        DateTime? requestStart = null;

        /// <summary>
        /// Starts both collections empty. Because the setters are public, DefaultQuery can still be
        /// set back to null later.
        /// </summary>
        public ApiBase()
        {
            DefaultQuery = new Dictionary<string, string>();
            ResponseTimes = new List<TimeSpan>();
        }

        protected void StartRequest()
        {
            requestStart = DateTime.Now;
        }

        protected void EndRequest()
        {
            var end = DateTime.Now;
            // Reading Value throws InvalidOperationException if StartRequest was never called, so
            // EndRequest must follow a LogCommand.
            var elapsed = end - requestStart.Value;
            // Every finished request is added to ResponseTimes, even when logging is off, so the
            // list keeps growing for the life of the object.
            this.ResponseTimes.Add(elapsed);
            if (Logger != null && LoggingEnabled && this.LogResponseTimes)
                Logger.WriteLine((long)elapsed.TotalMilliseconds + " ms");
            // Clearing the start time makes a second EndRequest without a new start throw, instead
            // of measuring from an old start.
            this.requestStart = null;
        }

        // where to publish to:
        public abstract string GetUrl(string relativePath, Dictionary<string, string> parameters);
        public TextWriter Logger { get; set; }
        public bool LoggingEnabled { get; set; }
        public bool DistinguishErrors { get; set; }
        public List<TimeSpan> ResponseTimes { get; set; }

        // give user the ability to set a default query string when making calls
        public Dictionary<string, string> DefaultQuery { get; set; }

        protected string LogCommand(string message)
        {
            // The timer starts even when logging is disabled, so timings are collected no matter
            // how the logging flags are set.
            this.StartRequest();
            if (this.Logger != null && this.LoggingEnabled)
            {
                if (Logger != null)
                    if (this.LoggingEnabled)
                        Logger.WriteLine(message);
            }
            return message;
        }

        protected string LogResult(string message)
        {
            this.EndRequest();
            if (Logger != null && LoggingEnabled && this.LogResults)
                Logger.WriteLine(message);
            return message;
        }

        // if the user has default params and we have params, then build a unique dictionary for both.
        public Dictionary<string, string> AppendDefaultParameters(Dictionary<string, string> parameters)
        {
            // A null argument is treated as an empty set, so the defaults alone are returned.
            if (parameters == null)
                parameters = new Dictionary<string, string>();

            // With no defaults, the caller's own dictionary instance is returned rather than a
            // copy.
            if (DefaultQuery == null)
                return parameters;

           // The merge works on a copy, so the caller's dictionary is left unchanged.
           var parms = new Dictionary<string, string>(parameters);
            
            foreach (var item in DefaultQuery)
            {
                // A caller's value wins unless it is missing or exactly empty. For example, caller
                // {a:""} with defaults {a:"1", b:"2"} gives {a:"1", b:"2"}, while caller {a:"x"}
                // keeps "x".
                if (!parms.ContainsKey(item.Key) || parms[item.Key] == string.Empty)
                    parms[item.Key] = item.Value;
            }

            return parms;
        }

        abstract public Task<string> GetAsync(string relativePath, Dictionary<string, string> parameters, Encoding encoding = null, IDictionary<string, string> httpHeaders = null);

        public bool LogResults { get; set; }
        public bool LogResponseTimes { get; set; }

        protected static Dictionary<string, string> getShortParameters(Dictionary<string, string> parameters)
        {
            // Shortens values for logs: any value longer than 100 characters becomes its first 10
            // characters plus "...". A 150-character value therefore becomes 13 characters.
            return parameters.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Length > 100 ? kvp.Value.Substring(0, 10) + "..." : kvp.Value);
        }

        abstract public Task<string> PostAsync(string relativePath, Dictionary<string, string> parameters = null, Encoding encoding = null, IEnumerable<FileParameter> files = null, IDictionary<string, string> httpHeaders = null, Stream postBody = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 1500);

        abstract public Task<byte[]> GetDataAsync(string relativePath, Dictionary<string, string> parameters = null);

        abstract public bool EnableCompression { get; set; }
    }

    // this is thrown if we get any other exception.
    public class APIException : Exception
    {
        /// <summary>
        /// The status defaults to Success, which means no transport-level failure was reported.
        /// </summary>
        public APIException(string message, object result, WebExceptionStatus status = WebExceptionStatus.Success) : base(message)
        {
            this.Result = result;
            this.Status = status;
        }

        public object Result { get; set; }
        public WebExceptionStatus Status { get; set; }
    }

    // when we get a validation error from DRANENO we will throw this. 
    public class APIException<ErrorResult> : APIException
    {
        /// <summary>
        /// The message comes from the error's own text and falls back to an empty string. The error
        /// is also stored as the base Result.
        /// </summary>
        public APIException(ErrorResult error, WebExceptionStatus status = WebExceptionStatus.Success) : base(error.Safe(s => s.ToString(), ""), error, status)
        {
            this.Error = error;
        }

        public ErrorResult Error { get; private set; }

        public string ErrorString { get { return this.Error.ToString(); } }

        public override string ToString()
        {
            // A non-Success status is placed on its own line before the error text. For example, a
            // Timeout status gives "Timeout", then a newline, then the error.
            return (this.Status != WebExceptionStatus.Success ? this.Status + Environment.NewLine : string.Empty) + this.ErrorString;
        }
    }
}
