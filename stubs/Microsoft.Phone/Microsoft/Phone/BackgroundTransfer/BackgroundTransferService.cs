// Stands in for the phone's Microsoft.Phone.BackgroundTransfer.BackgroundTransferService (Microsoft.Phone.dll):
// the app's queued requests, kept in memory; each change is recorded for the host to print. An added request
// runs in the background (see BackgroundTransferRequest) and stays queued until the app removes it.
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneHostRuntime;

namespace Microsoft.Phone.BackgroundTransfer
{
    public static class BackgroundTransferService
    {
        private static readonly List<BackgroundTransferRequest> requests = new List<BackgroundTransferRequest>();

        public static IEnumerable<BackgroundTransferRequest> Requests
        {
            get { lock (requests) { return requests.ToList(); } }
        }

        public static void Add(BackgroundTransferRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            lock (requests)
            {
                if (requests.Contains(request))
                {
                    throw new InvalidOperationException("The request is already queued.");
                }
                requests.Add(request);
            }
            HostRecords.Add("transfer", "Add " + request.Method + " " + request.RequestUri);
            request.SetStatus(TransferStatus.Waiting);
            System.Threading.Tasks.Task.Run(() => request.Run());
        }

        public static BackgroundTransferRequest Find(string requestId)
        {
            lock (requests)
            {
                return requests.FirstOrDefault(r => r.RequestId == requestId);
            }
        }

        public static void Remove(BackgroundTransferRequest request)
        {
            lock (requests)
            {
                if (!requests.Remove(request))
                {
                    throw new InvalidOperationException("The request is not queued.");
                }
            }
            HostRecords.Add("transfer", "Remove " + request.RequestUri);
        }
    }
}
