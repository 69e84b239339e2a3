/*
 * Turns an HttpWebRequest's Begin/End calls into Rx observables for the request stream and the
 * response, and records performance counters around each response. For a response, the begin
 * delegate starts a "WebRequest" measurement, bumps the total counter and opens an active-request
 * count. The end delegate closes that count, ends the call and always disposes the measurement. A
 * WebException bumps the exception counter, and unless the request was cancelled, its response
 * body is read, logged at debug level and attached to a WebExceptionWithResponse. The three
 * closures share one captured active-counter variable.
 */
using System;
using System.Net;
using System.Reactive.Linq;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella;
using velneNex.Umbrella.Services.Diagnostics;

namespace velneNex.Umbrella.Web
{
    public static class HttpWebRequestExtensions
    {
        public const string ActiveRequestsCounterName = "Http.Requests.Active";
        public const string RequestExceptionsCounterName = "Http.Requests.Exceptions";
        public const string TotalRequestsCounterName = "Http.Requests.Total";

        static readonly ILog _log = LogManager.GetLogger(typeof(HttpWebRequestExtensions));

        public static IObservable<System.IO.Stream> AsObservableRequest(this HttpWebRequest request)
        {
            // FromAsyncPattern yields a function; calling it here starts BeginGetRequestStream at
            // once, and null streams are filtered out so observers only ever see a real stream.
            var endGetRequestStream = Observable.FromAsyncPattern<System.IO.Stream>(request.BeginGetRequestStream, request.EndGetRequestStream);

            var streamObservable = endGetRequestStream().Where(r => r != null);

            return streamObservable;
        }

        public static IObservable<HttpWebResponse> AsObservableResponse(this HttpWebRequest request)
        {
            // Captured by the begin, end and Finally closures; whichever disposes it first sets it
            // to null, so the active-request count is released once even when the subscription
            // ends before EndGetResponse runs.
            IDisposable activePerfCounter = null;

            Func<AsyncCallback, object, IAsyncResult> beginGetResponse = (ac, s) => {
                var perfCounter = Performance.Measure("WebRequest");
                Performance.Increment(TotalRequestsCounterName);
                activePerfCounter = Performance.Count(ActiveRequestsCounterName);
                // The measurement handle travels as the async state, so the end delegate can take
                // it back from ar.AsyncState and dispose it in its finally block.
                var result = request.BeginGetResponse(ac, perfCounter);
                return result;
            };

            Func<IAsyncResult, HttpWebResponse> endGetResponse = ar => {
                var perfCounter = (IDisposable) ar.AsyncState;
                try
                {
                    // Dispose the active counter before we leave this function.
                    if (activePerfCounter != null)
                    {
                        activePerfCounter.Dispose();
                        activePerfCounter = null;
                    }
                    return request.EndGetResponse(ar) as HttpWebResponse;
                }
                catch (WebException e)
                {
                    Performance.Increment(RequestExceptionsCounterName);
                    
                    // A cancelled request is rethrown unchanged, with no body read and no
                    // wrapping.
                    if (e.Status == WebExceptionStatus.RequestCanceled) throw;
               
                    // Reads the server's error payload from the attached response, so it can be
                    // logged and carried to callers.
                    var response = e.Response.SelectOrDefault(r => r.GetResponseStream().ReadToEnd());
               
                    if (_log.IsDebugEnabled)
                    {
                        _log.DebugFormat("Error: {0}\nUrl: {1}\nPayload:\n{2}", e.Message, request.RequestUri, response);
                    }

                    // Only a non-empty payload is wrapped; otherwise the original WebException
                    // propagates as is.
                    if (response.HasValue()) throw new WebExceptionWithResponse(e.Message, e, response);
                    else throw;
                }
                finally
                {
                    if (perfCounter != null)
                    {
                        perfCounter.Dispose();
                    }
                }
            };

            var fetchResponse = Observable
                .FromAsyncPattern<HttpWebResponse>(beginGetResponse, endGetResponse)()
                .Finally(() => {
                          if (activePerfCounter != null)
                          {
                              activePerfCounter.Dispose();
                              activePerfCounter = null;
                          }
                }).Where(r => r != null);
            
            return fetchResponse;
        }
    }
}
