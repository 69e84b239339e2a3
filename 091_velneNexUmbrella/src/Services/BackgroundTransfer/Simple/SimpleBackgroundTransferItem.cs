/*
 * Holds one transfer request (URI, scope, HTTP method, headers, extra data and upload and download
 * content sources) and hands its lifecycle actions to the service that created it. Enqueue, Cancel
 * and Remove each wrap a service call in deferred work run on the scheduler the caller gives.
 * Enqueue also logs whether the enqueue step failed or finished. MoveDownloadedFile goes straight
 * through to the service, with no scheduler.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Windows;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;

namespace velneNex.Umbrella.Services.BackgroundTransfer.Simple
{
    class SimpleBackgroundTransferItem : IBackgroundTransferItem
    {
        private readonly SimpleBackgroundTransferService _service;
        
        /// <summary>
        /// Defaults: the GET method and a memory-backed download target. A fresh GUID string
        /// becomes the Id, which also appears in every log line for this item.
        /// </summary>
        public SimpleBackgroundTransferItem(SimpleBackgroundTransferService service, string scope, string uri)
        {
            _service = service;
            Scope = scope;
            Uri = uri;
            Method = "GET";
            DownloadContent = new MemoryStreamProvider();
            Id = Guid.NewGuid().ToString();
            Headers = new Dictionary<string, string>();
            ExtraData = new Dictionary<string, string>();
        }

        public string Id { get; private set; }

        public string Uri { get; private set; }

        public string Scope { get; set; }

        /// <summary>
        /// The service stamps this when the item is enqueued. LastUpdateDate is stamped at the same
        /// point and again for each state the transfer emits.
        /// </summary>
        public DateTime? EnqueuedDate { get; internal set; }

        public DateTime? LastUpdateDate { get; internal set; }

        public string Method { get; set; }

        public IDictionary<string, string> ExtraData { get; private set; }

        public TransferPreference TransferPreference { get; set; }

        public IDictionary<string, string> Headers { get; private set; }

        public IStreamProvider UploadContent { get; set; }

        public IStreamProvider DownloadContent { get; set; }

        private static readonly ILog _log = LogManager.GetLogger(typeof (SimpleBackgroundTransferItem));
        public IAsyncValue<IObservable<BackgroundTransferState>> Enqueue(IScheduler scheduler)
        {
            // Do only adds logging and passes values through unchanged. A failure of the service's
            // enqueue step is logged as an error, and completion logs the Id and Uri.
            return _service.Enqueue(this, scheduler).Do(_ => { }, (err) => { _log.Error("Fail to enqueue", err); }, () => _log.InfoFormat("Successfully enqueued {0} ({1})", Id, Uri)).AsAsyncValue();
        }

        public IAsyncValue<Unit> Cancel(IScheduler scheduler)
        {
            // The service call runs only when the deferred work starts on the given scheduler. The
            // Unit result just signals that it finished.
            return AsyncValue.DeferredStart(() =>
            {
                _log.InfoFormat("Cancel {0} ({1})", Id, Uri);
                _service.Cancel(this);
                return Unit.Default;
            }, scheduler);
        }

        public IAsyncValue<Unit> Remove(IScheduler scheduler)
        {
            // Same deferred pattern as Cancel: nothing is removed until the work runs on the
            // supplied scheduler.
            return AsyncValue.DeferredStart(() =>
            {
                _log.InfoFormat("Remove {0} ({1})", Id, Uri);
                _service.Remove(this);
                return Unit.Default;
            }, scheduler);
        }

        internal bool HasUploadContent
        {
            get { return UploadContent != null; }
        }

        public void MoveDownloadedFile(string destinationFilename)
        {
            _service.MoveDownloadedFile(this, destinationFilename);
        }
    }
}
