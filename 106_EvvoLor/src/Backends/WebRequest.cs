/*
 * Base for platform request classes. It holds the target Uri, HTTP method, payload, posted JSON
 * bytes, header values, timeout and a TimeOutState slot, which WebClient fills in before calling
 * Execute. Subclasses implement Execute to deliver an HttpResponse to the given callback, and
 * Abort to cancel the request.
 */
using System;
using EvvoLor.Json;
using EvvoLor.Utils;
using EvvoLor.DataModel;

namespace EvvoLor.Backends
{
    /// <summary>
    /// Aggregates data for a request as well as the callback for the result
    /// </summary>
    internal abstract class WebRequest
    {
        Method _method;
        string _payload = null;
        Uri _uri;
        public TimeOutState TimeoutState;

        public String AuthenticationHeader { get; set; }
        public String UserAgent { get; set; }
        public String UserId { get; set; }
        public String UserCountry { get; set; }
        public byte[] JsonToPost { get; set; }

        internal WebRequest(Method httpMethod, string url)
        {
            // The string constructor requires an absolute URL. A relative or malformed one throws
            // UriFormatException.
            this.Uri = new Uri(url, UriKind.Absolute);
            this.Method = httpMethod;
        }

        internal WebRequest(Method httpMethod, Uri uri)
        {
            this.Uri = uri;
            this.Method = httpMethod;
        }

        public Method Method
        {
            get
            {
                return this._method;
            }
            set
            {
                this._method = value;

                // The value is stored before the check, so a rejected method remains in _method if
                // the exception is caught. Only GET, POST, PUT and DELETE pass.
                if (this._method == Method.HEAD || this._method == Method.OPTIONS || this._method == Method.PATCH)
                    throw new NotSupportedException("Only GET, POST, PUT and DELETE are supported for now");
            }
        }

        public string Payload
        {
            get
            {
                return this._payload;
            }
            set
            {
                if (this._payload != value)
                {
                    this._payload = value;
                    
                }
            }
        }

        public Uri Uri
        {
            get
            {
                return this._uri;
            }
            set
            {
                if (this._uri != value)
                {
                    this._uri = value;
                }
            }
        }
        /// <summary>
        /// Zero means unset: WebClient.ExecuteAsync replaces it with the client default.
        /// </summary>
        public int Timeout { get; set; }
        public abstract void Execute(Action<HttpResponse> response_cb);
        public abstract void Abort();
    }
}
