/*
 * Contract for background file uploads: callers enqueue a stored file for an endpoint, get each
 * item's status asynchronously, and observe transfer state through a shared subject that they can
 * also push to.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Runtime;
using System.Runtime.CompilerServices;
using Windows.Foundation;
using velneNex.Umbrella;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;
namespace Valraria.Business.Contracts {
    public interface IUploadService {
        void Start();
        ISubject<BackgroundTransferState> States { get; }
        /// <summary>
        /// extraDataSetter defaults to null, so callers may leave out the extra data.
        /// </summary>
        IAsyncValue<IBackgroundTransferItemStatusObservable> Upload(string ticketId, string uploadEndpointUri,
            string isolatedStorageFilePath, string mimetype, TransferPreference preferences,
            Action<IDictionary<string, string>> extraDataSetter = null);
        IAsyncValue<IBackgroundTransferItemStatusObservable[]> GetQueue();
    }
}
