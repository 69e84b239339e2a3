// Stands in for the phone's Microsoft.Phone.BackgroundTransfer.BackgroundTransferRequest (Microsoft.Phone.dll):
// a queued transfer. Once added to the service it runs as one HTTP request: the file at UploadLocation in the
// app's isolated store is its body, the reply goes to DownloadLocation; it then reports Completed, with
// TransferError set when the request failed.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.Http;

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

        /// <summary>Sends the request and takes its reply, raising progress, then Completed.</summary>
        internal void Run()
        {
            try
            {
                SetStatus(TransferStatus.Transferring);
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var client = new HttpClient())
                {
                    var message = new HttpRequestMessage(new HttpMethod(Method), RequestUri);
                    if (UploadLocation != null)
                    {
                        using (var file = store.OpenFile(UploadLocation.OriginalString.TrimStart('/'), FileMode.Open, FileAccess.Read))
                        using (var body = new MemoryStream())
                        {
                            file.CopyTo(body);
                            message.Content = new ByteArrayContent(body.ToArray());
                        }
                        TotalBytesToSend = message.Content.Headers.ContentLength ?? 0;
                    }
                    foreach (var header in Headers)
                    {
                        if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                        {
                            message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    var response = client.Send(message);
                    BytesSent = TotalBytesToSend;
                    StatusCode = (long)response.StatusCode;
                    RaiseProgress();
                    var reply = response.Content.ReadAsByteArrayAsync().Result;
                    TotalBytesToReceive = reply.Length;
                    if (DownloadLocation != null)
                    {
                        var path = DownloadLocation.OriginalString.TrimStart('/');
                        var folder = Path.GetDirectoryName(path);
                        if (!string.IsNullOrEmpty(folder))
                        {
                            store.CreateDirectory(folder);
                        }
                        using (var file = store.OpenFile(path, FileMode.Create, FileAccess.Write))
                        {
                            file.Write(reply, 0, reply.Length);
                        }
                    }
                    BytesReceived = reply.Length;
                    RaiseProgress();
                }
            }
            catch (Exception e)
            {
                TransferError = e;
            }
            SetStatus(TransferStatus.Completed);
        }

        private void RaiseProgress()
        {
            EventHandler<BackgroundTransferEventArgs> handler = TransferProgressChanged;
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
