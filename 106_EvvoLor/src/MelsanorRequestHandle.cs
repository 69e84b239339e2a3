using System.Collections.Generic;
using EvvoLor.Backends;

namespace EvvoLor
{
    /// <summary>Returned by every client call; Cancel aborts the web requests the call still has open.</summary>
    public class MelsanorRequestHandle
    {
        private readonly List<WebRequest> requests = new List<WebRequest>();

        public bool IsCancelled { get; private set; }

        internal void Add(WebRequest request)
        {
            lock (requests) requests.Add(request);
        }

        public void Cancel()
        {
            IsCancelled = true;
            lock (requests)
            {
                foreach (var request in requests)
                    request.Abort();
                requests.Clear();
            }
        }
    }
}
