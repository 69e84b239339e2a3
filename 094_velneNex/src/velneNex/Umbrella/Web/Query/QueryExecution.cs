/*
 * Turns a configured IQueryBuilder into an observable HTTP exchange. Nothing is sent until
 * Subscribe, and each call creates a fresh HttpWebRequest from the builder's method, redirect
 * setting and headers. For PUT, POST and DELETE the builder's body is written to the request
 * stream before the response is requested; GET goes straight to the response. Responses arrive on
 * the builder's scheduler as QueryResponse values, at most one per subscription.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using Microsoft.Practices.ServiceLocation;

namespace velneNex.Umbrella.Web.Query
{
    internal class QueryExecution : IQuery
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(QueryExecution));
        private readonly IQueryBuilder _queryBuilder;
        private readonly IWebRequestCreate _webRequestProvider;

        public QueryExecution(IQueryBuilder queryBuilder, IWebRequestCreate webRequestProvider)
        {
            _queryBuilder = queryBuilder;
            _webRequestProvider = webRequestProvider;
            // The URI is copied here, so later changes to the builder's Uri don't reach this
            // query.
            Uri = queryBuilder.Uri;
        }

        public IDisposable Subscribe(IObserver<QueryResponse> observer)
        {
            var webRequest = (HttpWebRequest)_webRequestProvider.Create(Uri);
            webRequest.Method = _queryBuilder.Method;
            webRequest.AllowAutoRedirect = _queryBuilder.AllowAutoRedirect;

            // Always enable stream buffering
            webRequest.AllowReadStreamBuffering = true;

            foreach (var header in _queryBuilder.HttpHeaders)
            {
                // HttpWebRequest rejects User-Agent and Accept in its Headers collection, so they
                // are set through their properties.
                if (header.Key == "User-Agent")
                {
                    webRequest.UserAgent = header.Value;
                }
                else if (header.Key == "Accept")
                {
                    webRequest.Accept = header.Value;
                }
                else
                {
                    webRequest.Headers[header.Key] = header.Value;
                }
            }
            if (_log.IsDebugEnabled)
            {
                _log.DebugFormat("{0} {1}", webRequest.Method, webRequest.RequestUri);
            }
            // Kept as a factory so the response observable is created only after the body has been
            // written, or at subscribe time for GET. Take(1) ends the sequence after the single
            // response.
            Func<IObservable<QueryResponse>> responseBuilder = () => webRequest
                                            .AsObservableResponse()
                                            .ObserveOn(_queryBuilder.Scheduler)
                                            .Select(wr => new QueryResponse(wr.Headers, wr.GetResponseStream()))
                                            .Take(1);

            switch (webRequest.Method)
            {
                case "PUT":
                case "POST":
                case "DELETE":
                    // The content type is set only for methods that carry a body.
                    webRequest.ContentType = _queryBuilder.ContentType;
                    return webRequest
                        .AsObservableRequest()
                        .Do(requestStream =>
                        {
                            // Disposing the request stream closes the body before SelectMany asks
                            // for the response.
                            using (requestStream)
                            {
                                _queryBuilder.GetRequestStream()
                                    .Maybe(inputStream => inputStream.CopyTo(requestStream));
                            }
                        })
                        .SelectMany(_ => responseBuilder())
                        .Subscribe(observer);

                case "GET":
                    return responseBuilder().Subscribe(observer);
                    
                default:
                    // Other methods, such as HEAD, throw here during Subscribe rather than
                    // reaching the observer.
                    throw new NotSupportedException("{0} is not supported".InvariantCultureFormat(webRequest.Method));
            }
        }

        public Uri Uri { get; private set; }

        public IEnumerable<KeyValuePair<string, string>> Headers
        { 
            get { return _queryBuilder.HttpHeaders; }
        }

        /// <summary>
        /// Lets Deserialize use the builder's service locator instead of the global one.
        /// </summary>
        IServiceLocator IServiceLocatorProvider.ServiceLocator
        {
            get { return _queryBuilder.ServiceLocator; }
        }
    }
}
