/*
 * Uploads a file from the app's local folder through the background transfer service, keeping
 * every item in the "uploads" scope. Upload loads the file, wraps it in a multipart body and
 * enqueues a POST item. It then looks the item up again by Id to return its status observable.
 * GetQueue lists that scope, and Start starts the transfer service itself.
 */
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Services.Base;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;
using Windows.Storage;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Linq;
using System.Collections.Generic;
using System.Reactive.Disposables;
using velneNex.Umbrella.Services.BackgroundTransfer;
using System.Linq.Expressions;
using System.Reactive.Linq;
using velneNex.Umbrella;
using Valraria.Business.Contracts;

namespace Valraria.Business.Services
{
    class UploadService : IUploadService, IDisposable
    {
        const string BackgroundServiceScope = "uploads";
        readonly IBackgroundTransferService _backgroundTransferService;
        readonly IScheduler _scheduler;
        readonly CompositeDisposable _disposables = new CompositeDisposable();

        public ISubject<BackgroundTransferState> States { get; private set; }


        public UploadService(IBackgroundTransferService backgroundTransferService, IScheduler scheduler)
        {
            _backgroundTransferService = backgroundTransferService;
            _scheduler = scheduler;
            States = new Subject<BackgroundTransferState>().DisposeWith(_disposables);
        }

        public IAsyncValue<IBackgroundTransferItemStatusObservable> Upload(
            string ticketId, string uploadEndpointUri, string isolatedStorageFilePath, string mimetype, TransferPreference preferences, Action<IDictionary<string, string>> extraDataSetter = null)
        {         
            // The path is resolved against ApplicationData.Current.LocalFolder. If the file is
            // missing, GetFileAsync fails and no transfer item is created.
            return AsyncValue.FromTask(() => ApplicationData.Current.LocalFolder.GetFileAsync(isolatedStorageFilePath).AsTask(), _scheduler)
                .Select(file =>
                {
                    // The multipart body sends the given id as "ticket_id" and a fixed "chunk_id"
                    // of "0". The file goes in the "file_data" part with the given mime type.
                    var dic = new Dictionary<string, string>();
                    dic.Add("ticket_id", ticketId);
                    dic.Add("chunk_id", "0");
                    var fileStreamProvider = new ParameteredMultiPartStreamProvider(dic, file, "file_data", mimetype, true);
                    return fileStreamProvider;
                })
                .SelectValue(file =>
                {
                    var item = _backgroundTransferService.Create(BackgroundServiceScope, uploadEndpointUri);
                    item.Method = "POST";
                    item.TransferPreference = preferences;
                    item.UploadContent = file;
                    // The optional callback can fill item.ExtraData, and it runs before the item
                    // is enqueued.
                    if (extraDataSetter != null)
                    {
                        extraDataSetter(item.ExtraData);
                    }
                    // After enqueueing, the queue is searched for the item's Id with arguments 0
                    // and 1. SingleOrDefault therefore sees at most one entry, and it yields null
                    // if the item is not found.
                    return item.Enqueue(_scheduler)
                        .SelectValue(s => 
                        _backgroundTransferService
                        .GetQueue(
                            BackgroundServiceScope,
                            (Expression<Func<IBackgroundTransferItem, bool>>)(i => i.Id == item.Id),
                            0, 1, _scheduler)
                        .AsAsyncValue()
                        .Select(x => x.SingleOrDefault()));
                });
        }

        public IAsyncValue<IBackgroundTransferItemStatusObservable[]> GetQueue()
        {
            // Lists the upload scope with a filter that accepts every item, passing 0 and 100
            // where Upload passes 0 and 1.
            return _backgroundTransferService
                        .GetQueue(
                            BackgroundServiceScope,
                            (Expression<Func<IBackgroundTransferItem, bool>>)(x => true),
                            0, 100, _scheduler)
                        .Select(x => x.ToArray());
        }

        public void Start()
        {          
            // Start errors are logged in the error callback rather than thrown, and the method
            // returns without waiting for the service to start.
            _backgroundTransferService.Start(_scheduler).Subscribe(_ =>
            {
                this.Log().Debug("Background transfert service started");              
            }, ex =>
            {
                this.Log().Error("Error starting background transfert service", ex);
            });
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
