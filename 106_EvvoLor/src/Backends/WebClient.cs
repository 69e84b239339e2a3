/*
 * Stamps each WebRequest with the client's header values and default timeout, runs it, and hands
 * the resulting HttpResponse to the caller's callback on the UI dispatcher. An exception thrown
 * synchronously by Execute becomes an Error response. That response is passed to the callback
 * directly on the calling thread, not through the dispatcher.
 */
using System;
using System.Text;
using EvvoLor.Json;
using EvvoLor.Utils;
using EvvoLor.DataModel;
using Ionic.Zlib;

namespace EvvoLor.Backends
{
    /// <summary>
    /// Asynchronous JSON-based web client (a wrapper around a WebRequest)
    /// </summary>
    internal class WebClient
    {
        private int _timeout = 30;

        public String ServiceUrl { get; set; }
        public String AuthenticationHeader { get; set; }
        public String UserAgent { get; set; }
        public String UserId { get; set; }
        public String UserCountry { get; set; }
        public int Timeout
        {
            get
            {
                return this._timeout;
            }
            set
            {
                if (this._timeout != value)
                {
                    this._timeout = value;
                }
            }
        }

        #region platform-specific wrappers

        internal WebRequest CreateWebRequest(Method httpMethod, string url)
        {
            return new EvvoLor.Backends.WebRequestWP8(httpMethod, url);
        }

        internal WebRequest CreateWebRequest(Method httpMethod, Uri uri)
        {
            return new EvvoLor.Backends.WebRequestWP8(httpMethod, uri);
        }
        #endregion

        private void ProcessResponse(HttpResponse httpResponse, Action<HttpResponse> callback)
        {
            // Responses are marshalled through the deployment dispatcher, so callbacks run on the
            // UI thread.
            var dispatcher = System.Windows.Deployment.Current.Dispatcher;

            dispatcher.BeginInvoke(() =>
            {
                callback(httpResponse);
            });
        }

        public void ExecuteAsync(WebRequest request, Action<HttpResponse> callback)
        {
            request.AuthenticationHeader = this.AuthenticationHeader;
            request.UserAgent = this.UserAgent;
            request.UserId = this.UserId;
            request.UserCountry = this.UserCountry;
            // A request timeout of 0 counts as unset and takes the client default. Nonzero
            // per-request values are kept.
            if (request.Timeout == 0)
                request.Timeout = this.Timeout;

            // Wraps the caller's callback so that every response from Execute is routed through
            // ProcessResponse.
            var response_cb = new Action<HttpResponse>((r) => ProcessResponse(r, callback));

            try
            {
                request.Execute(response_cb);
            }
            catch(Exception e)
            {
                var errorResponse = new HttpResponse();
                errorResponse.ErrorMessage = e.Message;
                errorResponse.ErrorException = e;
                errorResponse.Status = MelsanorResponseStatus.Error;
                callback(errorResponse);
            }
        }

        public string EncodeBasicAuthenticationCredentials(string username, string password)
        {
            // Builds a Basic scheme header from the UTF-8 bytes of "username:password" encoded in
            // Base64. For example, "a" and "b" give "a:b", which yields "Basic YTpi".
            byte[] credentialsBytes = new UTF8Encoding().GetBytes(username + ':' + password);
            return "Basic " + Convert.ToBase64String(credentialsBytes);
        }
    }

}
