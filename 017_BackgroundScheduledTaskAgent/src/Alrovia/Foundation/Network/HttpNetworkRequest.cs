using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Alrovia.Foundation.Network
{
    /// <summary>
    /// An HTTP request whose body is Context: Send posts it to RequestUri with Headers, in the background, and
    /// raises Responsed with the response's body, or Failed when no successful answer comes.
    /// </summary>
    public class HttpNetworkRequest
    {
        private static readonly HttpClient client = new HttpClient();

        public HttpNetworkRequest()
        {
            Headers = new Dictionary<string, string>();
        }

        public Uri RequestUri { get; set; }

        public Dictionary<string, string> Headers { get; private set; }

        public byte[] Context { get; set; }

        public event EventHandler<NetworkRequestEventArgs> Responsed;

        public event EventHandler<NetworkRequestEventArgs> Failed;

        public virtual void Send()
        {
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, RequestUri) { Content = new ByteArrayContent(Context ?? new byte[0]) };
            foreach (KeyValuePair<string, string> header in Headers)
            {
                // "ContentType" is the body's type, as the phone's web request takes it.
                if (header.Key == "ContentType") message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                else message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            Task.Run(async () =>
            {
                byte[] result;
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(message))
                    {
                        response.EnsureSuccessStatusCode();
                        result = await response.Content.ReadAsByteArrayAsync();
                    }
                }
                catch (Exception e)
                {
                    EventHandler<NetworkRequestEventArgs> failed = Failed;
                    if (failed != null) failed(this, new NetworkRequestEventArgs { Error = new Error { Message = e.Message } });
                    return;
                }
                EventHandler<NetworkRequestEventArgs> responsed = Responsed;
                if (responsed != null) responsed(this, new NetworkRequestEventArgs { Result = result });
            });
        }
    }
}
