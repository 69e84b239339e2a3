/*
 * Factory contract that hands out web clients and requests and lets callers drop them from
 * tracking; WebClientFactory's Dispose stops whatever is still tracked.
 */
using System;
using System.Net;

namespace CareUI.ContentProvider.Providers.Interfaces
{
    public interface IWebFactory : IDisposable
    {
        WebClient GetWebClient();
        WebRequest GetHttpWebRequest(Uri uri);
        void ReleaseReference(WebClient client);
        void ReleaseReference(WebRequest request);
    }
}
