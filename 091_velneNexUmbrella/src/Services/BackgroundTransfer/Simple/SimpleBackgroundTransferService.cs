/*
 * Coordinates background transfers: it creates items, queues them with a TransferManager that
 * carries them out, and streams each queued item's status through a subject. Enqueue stamps the
 * item's dates and builds the request lazily on the service's own scheduler, feeding its states
 * into the subject. It then records the subject and its subscription under a lock and hands the
 * subject to any listener registered for the item's scope. GetQueue reads the manager's transfers,
 * filters them by scope and a caller predicate, and returns one page. Uploads are rejected when
 * the request is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Windows;
using Microsoft.Win32;
using velneNex.Umbrella.Collections;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Services.Cache;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;
using velneNex.Umbrella.Services.Contract.Persistence;

namespace velneNex.Umbrella.Services.BackgroundTransfer.Simple
{
    public partial class SimpleBackgroundTransferService : IBackgroundTransferService
    {
        private string _basePath;
        private IIsolatedStorageService _storage;
        private readonly IDictionary<string, BackgroundTransferStats> _stats = new SynchronizedDictionary<string, BackgroundTransferStats>();
        /// <summary>
        /// Pairs each queued item's status subject with the subscription that feeds it. Every
        /// access locks the list itself.
        /// </summary>
        private readonly List<Tuple<BackgroundTransferItemStatusSubject, IDisposable>> _currentItemSubjects = new List<Tuple<BackgroundTransferItemStatusSubject, IDisposable>>();
        private TransferManager _manager;
        private IScheduler _scheduler;
        /// <summary>
        /// Per-scope subjects that are handed each new item's status subject at enqueue time. They
        /// are keyed by Scope and guarded by locking the dictionary.
        /// </summary>
        private readonly IDictionary<string, ISubject<IBackgroundTransferItemStatusObservable>> _types = new Dictionary<string, ISubject<IBackgroundTransferItemStatusObservable>>();

        public SimpleBackgroundTransferService(IIsolatedStorageService storage, string basePath, IScheduler scheduler)
        {
            _basePath = basePath;
            _storage = storage;
            _scheduler = scheduler;
            _manager = new TransferManager(scheduler, this, _storage, basePath);
        }

        public IBackgroundTransferItem Create(string scope, string uri)
        {
            return new SimpleBackgroundTransferItem(this, scope, uri);
        }

        public IAsyncValue<IEnumerable<IBackgroundTransferItemStatusObservable>> GetQueue(string scope, Expression<Func<IBackgroundTransferItem, bool>> equalityComparer, int page,
                                                                                           int perPage,
                                                                                           IScheduler scheduler)
        {
            // The expression is compiled once per call, before the deferred query runs, rather
            // than once per transfer.
            var comparer = equalityComparer.Compile();
            // The page number is zero-based. For example, page 2 with perPage 10 skips the first
            // 20 matching items and takes up to 10. ToArray fixes the result at the moment the
            // deferred work runs.
            return AsyncValue.DeferredStart(() => _manager.Transfers.Select(s => (IBackgroundTransferItemStatusObservable)new BackgroundTransferItemStatusObservable(s.ExternalItem, s.State))
               .Where(i=>scope.Equals(i.Item.Scope) && comparer(i.Item))
               .Skip(page*perPage)
               .Take(perPage)
               .ToArray()
               .AsEnumerable(), scheduler);
        }

        public IAsyncValue<Unit> Start(IScheduler scheduler)
        {
            return _manager.Start();
        }

        internal IAsyncValue<IObservable<BackgroundTransferState>> Enqueue(SimpleBackgroundTransferItem item, IScheduler scheduler)
        {
            return AsyncValue.DeferredStart(() =>
                                                {
                                                    var subject = new BackgroundTransferItemStatusSubject(item, null);
                                                    item.EnqueuedDate = DateTime.UtcNow;
                                                    item.LastUpdateDate = DateTime.UtcNow;
                                                    lock (_currentItemSubjects)
                                                    {
                                                        // Defer postpones CreateRequest until subscription,
                                                        // and SubscribeOn moves that subscription onto the
                                                        // service's scheduler instead of the caller's. Every
                                                        // state, error and completion flows into the
                                                        // subject.
                                                        var s = Observable.Defer(() => CreateRequest(item)).SubscribeOn(_scheduler).Subscribe(subject);
                                                        // AddSubject takes this same lock again. C# locks
                                                        // are reentrant on the same thread, so the nested
                                                        // lock does not block.
                                                        AddSubject(subject, s);
                                                    }
                                                    lock (_types)
                                                    {
                                                        _types.GetValueOrDefault(item.Scope).Maybe((s) => s.OnNext(subject));
                                                    }
                                                    // AsObservable hides the subject, so callers can
                                                    // watch states but cannot push values into it.
                                                    return subject.AsObservable();
                                                }, scheduler);
        }

        internal void Remove(SimpleBackgroundTransferItem simpleBackgroundTransferItem)
        {
            _manager.Remove(simpleBackgroundTransferItem);
        }

        private IObservable<BackgroundTransferState> CreateRequest(SimpleBackgroundTransferItem item)
        {
            // Only items without upload content proceed. Because this runs inside
            // Observable.Defer, the NotSupportedException for uploads reaches the status subject
            // as an error, not the caller of Enqueue. Each emitted state refreshes LastUpdateDate.
            return (item.UploadContent == null
                        ? _manager.AddTransfer(item)
                        : throw new NotSupportedException("Uploqd is not supported for now")).Do(_ => { item.LastUpdateDate = DateTime.UtcNow; })
                                                                                             .Finally(() =>
                                                                                                          {
                                                                                                          });
        }

        private void AddSubject(BackgroundTransferItemStatusSubject subject, IDisposable subscription)
        {
            lock (_currentItemSubjects)
            {
                _currentItemSubjects.Add(new Tuple<BackgroundTransferItemStatusSubject, IDisposable> { T = subject, U = subscription });
            }
        }

        private void RemoveSubject(Tuple<BackgroundTransferItemStatusSubject, IDisposable> tuple)
        {
            // Takes the same lock as AddSubject, so additions and removals never interleave.
            lock (_currentItemSubjects)
            {
                _currentItemSubjects.Remove(tuple);
            }
        }

        internal void MoveDownloadedFile(SimpleBackgroundTransferItem item, string destinationFilename)
        {
            _manager.Move(item, destinationFilename);
        }
    }
}
