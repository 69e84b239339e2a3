/*
 * Creates WebClient and WebRequest objects and holds each one in a list until the caller releases
 * it, so that Dispose can reach whatever is still outstanding. Clients and requests have separate
 * locks, so work on one list never waits on the other. Objects are created outside the locks; only
 * the list changes are locked.
 */
using CareUI.ContentProvider.Providers.Interfaces;
using System;
using System.Collections.Generic;
using System.Net;

namespace CareUI.ContentProvider.Providers
{
    /// <summary>
    /// Factory which keeps track of web clients and web requests and cancels them on Dispose()
    /// </summary>
    public class WebClientFactory : IWebFactory, IDisposable
    {
        List<WebClient> _webClients;
        List<WebRequest> _webRequests;
        private readonly object _lock = new object();
        private readonly object _lockHttp = new object();
        public WebClientFactory()
        {
            _webClients = new List<WebClient>();
            _webRequests = new List<WebRequest>();
        }

        public WebClient GetWebClient()
        {
            var client = new WebClient();
            lock (_lock)
            {
                _webClients.Add(client);
            }
            return client;
        }

        public WebRequest GetHttpWebRequest(Uri uri)
        {
            var request = WebRequest.Create(uri);
            lock (_lockHttp)
            {
                _webRequests.Add(request);
            }
            return request;
        }

        /// <summary>
        /// Removing an object that was never added, or was already removed, does nothing, because
        /// List.Remove then just returns false.
        /// </summary>
        public void ReleaseReference(WebClient client)
        {
            lock (_lock)
            {
                _webClients.Remove(client);
            }
        }

        public void ReleaseReference(WebRequest request)
        {
            lock (_lockHttp)
            {
                _webRequests.Remove(request);
            }
        }

        /// <summary>
        /// Each cancel or abort sits in its own try, so one failing object does not stop the rest,
        /// and all exceptions are discarded. Released objects are left alone; tracked ones are
        /// stopped whether or not they have finished.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                foreach (var webclient in _webClients)
                {
                    try
                    {
                        // A cancelled WebClient raises its completed event with Cancelled set,
                        // which YoutubeFeedlinksProvider turns into a null result.
                        webclient.CancelAsync();
                    }
                    catch { }
                }
            }

            lock (_lockHttp)
            {
                foreach (var webrequest in _webRequests)
                {
                    try
                    {
                        webrequest.Abort();
                    }
                    catch { }
                }
            }
        }
    }
}
