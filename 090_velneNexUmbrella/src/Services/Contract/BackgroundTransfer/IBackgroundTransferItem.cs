using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive;

namespace velneNex.Umbrella.Services.Contract.BackgroundTransfer
{
    /// <summary>
    /// A queued HTTP transfer. Id and Scope together identify it.
    /// </summary>
    public interface IBackgroundTransferItem
    {
        String Id { get; }
        String Uri { get; }

        DateTime? EnqueuedDate { get; }
        DateTime? LastUpdateDate { get; }

        /// <summary>
        /// Gets the scope of the transfer.
        /// </summary>
        /// <value>
        /// The scope.
        /// </value>
        /// <remarks>
        /// This property should be considered as part of the ID. It is possible to have two transfer with the same name, but not with the same scope.
        /// </remarks>
        String Scope { get; }

        /// <summary>
        /// Gets or sets the HTTP method.
        /// </summary>
        /// <value>
        /// The method.
        /// </value>
        String Method { get; set; }

        IDictionary<String, String> ExtraData { get; }

        TransferPreference TransferPreference { get; set; }

        IDictionary<String, String> Headers { get; }

        IStreamProvider UploadContent { get; set; }
        IStreamProvider DownloadContent { get; set; }

        /// <summary>
        /// The returned observable reports the state of this item once it is in the queue.
        /// </summary>
        IAsyncValue<IObservable<BackgroundTransferState>> Enqueue(IScheduler scheduler);
        IAsyncValue<Unit> Cancel(IScheduler scheduler);
        IAsyncValue<Unit> Remove(IScheduler scheduler);

        /// <summary>
        /// Moves the downloaded file, if any, to a new destination.
        /// </summary>
        /// <param name="destinationFilename">The destination filename.</param>
        void MoveDownloadedFile(String destinationFilename);
    }
}
