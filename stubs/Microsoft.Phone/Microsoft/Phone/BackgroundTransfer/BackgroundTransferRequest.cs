// Stands in for the phone's Microsoft.Phone.BackgroundTransfer.BackgroundTransferRequest (Microsoft.Phone.dll):
// a queued transfer; the host moves no bytes, so a request added to the service stays Waiting.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.BackgroundTransfer
{
    public sealed class BackgroundTransferRequest : IDisposable
    {
        public BackgroundTransferRequest(Uri requestUri)
        {
            RequestUri = requestUri;
            RequestId = Guid.NewGuid().ToString();
            Method = "GET";
            Headers = new Dictionary<string, string>();
            TransferStatus = TransferStatus.None;
        }

        public BackgroundTransferRequest(Uri requestUri, Uri downloadLocation)
            : this(requestUri)
        {
            DownloadLocation = downloadLocation;
        }

        public event EventHandler<BackgroundTransferEventArgs> TransferStatusChanged;

        public event EventHandler<BackgroundTransferEventArgs> TransferProgressChanged;

        public string RequestId { get; private set; }

        public Uri RequestUri { get; private set; }

        public Uri DownloadLocation { get; set; }

        public Uri UploadLocation { get; set; }

        public string Method { get; set; }

        public IDictionary<string, string> Headers { get; private set; }

        public string Tag { get; set; }

        public TransferPreferences TransferPreferences { get; set; }

        public TransferStatus TransferStatus { get; private set; }

        public Exception TransferError { get; private set; }

        public long StatusCode { get; private set; }

        public long BytesSent { get; private set; }

        public long TotalBytesToSend { get; private set; }

        public long BytesReceived { get; private set; }

        public long TotalBytesToReceive { get; private set; }

        internal void SetStatus(TransferStatus status)
        {
            TransferStatus = status;
            EventHandler<BackgroundTransferEventArgs> handler = TransferStatusChanged;
            if (handler != null)
            {
                handler(this, new BackgroundTransferEventArgs(this));
            }
        }

        public void Dispose()
        {
        }
    }
}
