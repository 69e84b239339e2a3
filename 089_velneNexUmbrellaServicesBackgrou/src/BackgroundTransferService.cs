/*
 * Keeps a queue of upload and download items in a local LINQ to SQL database and hands them to the
 * phone's background transfer service. Enqueue stores an item, trims old rows and calls
 * TryStartNext, which turns the oldest waiting row into a platform request while fewer than five
 * requests exist. Subscribe turns that request's status and progress events into a per-item
 * subject. Complete then records the final state, moves the per-scope counters and starts the next
 * item. The item subjects, scope subjects and request subscriptions are shared state guarded by
 * _sync, and Enqueue, Cancel, Remove and GetQueue call InnerStart under that lock before touching
 * the database.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Microsoft.Phone.BackgroundTransfer;
using velneNex.Umbrella.Collections;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;
using velneNex.Umbrella.Services.Contract.Persistence;
using PhoneBackgroundTransferService = Microsoft.Phone.BackgroundTransfer.BackgroundTransferService;

namespace velneNex.Umbrella.Services.BackgroundTransfer
{
	public partial class BackgroundTransferService : IBackgroundTransferService
	{
		/// <summary>
		/// Passed to every data context created by GetDataContext; the shorter constructors use a
		/// file in isolated storage.
		/// </summary>
		private readonly string _connectionString;
		/// <summary>
		/// Rows that are not Enqueued and whose EnqueuedDate is older than now minus this delay are
		/// purged by RemoveOlderItems (30 days with the shorter constructors).
		/// </summary>
		private readonly TimeSpan _retentionDelay;
		/// <summary>
		/// Cap on stored rows; Enqueue throws EnqueueLimitException when purging cannot bring the
		/// row count below it.
		/// </summary>
		private readonly int _maxItems;
		private bool _isStarted;

		internal IIsolatedStorageService StorageService;

		/// <summary>
		/// Guards the subject and subscription collections and the database sequences; C# lock is
		/// reentrant, so nested paths such as Remove to Cancel to Complete do not block themselves.
		/// </summary>
		private readonly object _sync = new object();

		private readonly IScheduler _interactionScheduler;
		/// <summary>
		/// Given to every BackgroundTransferStats that GetInternalStats creates.
		/// </summary>
		private readonly IScheduler _backgroundWorkScheduler;
		/// <summary>
		/// Read only by the obsolete GetStats(string); it stays null with the non-obsolete
		/// constructors.
		/// </summary>
		private readonly IScheduler _legacyDispactherSchedulerDoNotUse; //For compatibility purpose. Do not use.

		/// <summary>
		/// Per-scope counters, created lazily; GetStats reads them without taking _sync.
		/// </summary>
		private readonly IDictionary<string, BackgroundTransferStats> _stats = new SynchronizedDictionary<string, BackgroundTransferStats>();
		/// <summary>
		/// One subject per tracked item, matched by item Equals; GetStatusSubject adds entries, and
		/// Complete or InnerRemove drops them.
		/// </summary>
		private readonly IList<BackgroundTransferItemStatusSubject> _currentItemSubjects = new List<BackgroundTransferItemStatusSubject>();
		/// <summary>
		/// One subject per scope, created by ObserveScope; Subscribe pushes each newly started
		/// item's subject into it.
		/// </summary>
		private readonly IDictionary<string, ISubject<IBackgroundTransferItemStatusObservable>> _scopes = new Dictionary<string, ISubject<IBackgroundTransferItemStatusObservable>>();
		/// <summary>
		/// Event subscriptions on platform requests, keyed by request id and disposed in
		/// RemoveMsBackgroundTransferItem.
		/// </summary>
		private readonly IDictionary<string, IDisposable> _subscriptionsByRequestId = new Dictionary<string, IDisposable>();

		[Obsolete("Use ctor with intercation and backgroung schedulers. WARNING: Then you MUST use GetStats() with IScheduler overload!")]
		public BackgroundTransferService(IIsolatedStorageService storageService, IScheduler dispatcherScheduler)
			: this(@"isostore:/BackgroundTransfers.sdf", TimeSpan.FromDays(30), 50, storageService, dispatcherScheduler)
		{
		}

		/// <summary>
		/// The legacy dispatcher is kept only for the obsolete GetStats overload; both new
		/// schedulers fall back to Schedulers.Default.
		/// </summary>
		[Obsolete("Use ctor with intercation and backgroung schedulers. WARNING: Then you MUST use GetStats() with IScheduler overload!")]
		public BackgroundTransferService(string connectionString, TimeSpan retentionDelay, int maxItems, IIsolatedStorageService storageService, IScheduler dispatcherScheduler)
		{
			_connectionString = connectionString;
			_retentionDelay = retentionDelay;
			_maxItems = maxItems;
			StorageService = storageService;
			_legacyDispactherSchedulerDoNotUse = dispatcherScheduler;
			_interactionScheduler = velneNex.Umbrella.Concurrency.Schedulers.Default;
			_backgroundWorkScheduler = velneNex.Umbrella.Concurrency.Schedulers.Default;
		}
		
		/// <summary>
		/// Defaults are the isolated storage database file, 30 days of retention and 50 items.
		/// </summary>
		public BackgroundTransferService(IIsolatedStorageService storageService, IScheduler interactionScheduler, IScheduler backgroundWorkScheduler)
			: this(@"isostore:/BackgroundTransfers.sdf", TimeSpan.FromDays(30), 50, storageService, interactionScheduler, backgroundWorkScheduler)
		{
		}

		public BackgroundTransferService(string connectionString, TimeSpan retentionDelay, int maxItems, IIsolatedStorageService storageService, IScheduler interactionScheduler, IScheduler backgroundWorkScheduler)
		{
			_connectionString = connectionString;
			_retentionDelay = retentionDelay;
			_maxItems = maxItems;
			StorageService = storageService;
			_interactionScheduler = interactionScheduler;
			_backgroundWorkScheduler = backgroundWorkScheduler;
		}

		[Obsolete("Instanciate service with specific schedulers, and use overload with Ischeduler.")]
		public IBackgroundTransferStats GetStats(string scope)
		{
			// With the non-obsolete constructors this field is null, so this overload always
			// throws.
			if (_legacyDispactherSchedulerDoNotUse == null) throw new InvalidOperationException("You must specify dispatcher scheduler");
			return GetStats(scope, _legacyDispactherSchedulerDoNotUse);
		}

		public IObservable<IBackgroundTransferItemStatusObservable> ObserveScope(string scope)
		{
			lock (_sync)
			{
				// The snapshot of tracked items and the scope subject are taken under one lock.
				// For example, with two items in scope "a", a subscriber first gets both of them
				// and then each item started later.
				return _scopes
					.FindOrCreate(scope, () => new Subject<IBackgroundTransferItemStatusObservable>())
					.StartWith(_currentItemSubjects.Where(x => x.Item.Scope == scope).ToArray());
			}
		}

		public IAsyncValue<Unit> Start(IScheduler scheduler)
		{
			// Nothing runs until the value is started; InnerStart then executes on the given
			// scheduler.
			return AsyncValue.DeferredStart(() =>
			{
				InnerStart();
				return Unit.Default;
			}, scheduler);
		}

		private void RemoveMsBackgroundTransferItem(BackgroundTransferRequest request)
		{
			// The platform request is removed first, then its event subscription is disposed so no
			// later event can reach Complete.
			PhoneBackgroundTransferService.Remove(request);

			lock (_sync)
			{
				IDisposable subscription;
				if (_subscriptionsByRequestId.TryGetValue(request.RequestId, out subscription))
				{
					subscription.Dispose();
					_subscriptionsByRequestId.Remove(request.RequestId);
				}
			}
		}

		internal BackgroundTransferStats GetInternalStats(string scope)
		{
			// The first request for a scope creates its counters with a 30 second interval.
			return _stats.FindOrCreate(scope, () => new BackgroundTransferStats(_backgroundWorkScheduler, TimeSpan.FromSeconds(30)));
		}
		
		public IBackgroundTransferStats GetStats(string scope, IScheduler notifyPropertyChangedScheduler)
		{
			// Callers receive a clone made for their scheduler; the service keeps updating the
			// internal instance.
			return GetInternalStats(scope).CreateClone(notifyPropertyChangedScheduler);
		}

		public IBackgroundTransferItem Create(string type, string uri)
		{
			// Creates an item bound to this service; nothing is stored until it is enqueued.
			return new BackgroundTransferItem(this, type, uri);
		}
		
		private class Tuple<T1,T2>
		{
			public readonly T1 Item1;
			public readonly T2 Item2;
			public Tuple(T1 item1, T2 item2)
			{
				Item1 = item1;
				Item2 = item2;
			}
			public static Tuple<T1, T2> Create(T1 item1, T2 item2)
			{
				return new Tuple<T1, T2>(item1, item2);
			}
		}

		/// <summary>
		/// Retrieve a queue of background transfer items
		/// </summary>
		/// <param name="scope">The scope of items to be retreived</param>
		/// <param name="equalityComparer">The comparer used to match items</param>
		/// <param name="page">The page index of items to be retreived</param>
		/// <param name="perPage">The size of the pages</param>
		/// <param name="scheduler">The scheduler on wich the operation will take place</param>
		/// <returns>The queue of item statuss</returns>
		public IAsyncValue<IEnumerable<IBackgroundTransferItemStatusObservable>> GetQueue(string scope, Expression<Func<IBackgroundTransferItem, bool>> equalityComparer, int page, int perPage, IScheduler scheduler)
		{
			return AsyncValue.DeferredStart(() =>
			{
				// The predicate is compiled and run in memory over loaded rows; it is not
				// translated to SQL.
				var comparer = equalityComparer.Compile();
				lock (_sync)
				{
					InnerStart();

					BackgroundTransferItem[] all = null;
					using (BackgroundTransferDataContext dataContext = GetDataContext())
					{
						// All rows are loaded, oldest enqueue first, and the context is disposed
						// before filtering.
						all = dataContext.Items.OrderBy(i => i.EnqueuedDate).ToArray();
					}

					// Service is set on each loaded row because items read from the database do
					// not carry it; the ToArray below materializes the results inside the lock.
					var requests = all
						.Where(i => i.Scope.Equals(scope) && comparer(i))
						.GetPage(page, perPage)
						.Do(item => item.Service = this);

					// New or Enqueued items get their live subject; finished items get a one-shot
					// observable.
					var results = requests.Select(i => GetStatusObservable(i)).ToArray();
					return results.AsEnumerable();
				}
			}, scheduler);
		}

		public IAsyncValue<bool> IsInQueue(string scope, Expression<Func<IBackgroundTransferItem, bool>> equalityComparer, IScheduler scheduler)
		{
			throw new NotSupportedException();
		}

		public IAsyncValue<IEnumerable<KeyValuePair<T, bool>>> AreInQueue<T>(string scope, IEnumerable<T> items, Func<T, Expression<Func<IBackgroundTransferItem, bool>>> equalityComparerFactory, IScheduler scheduler)
			where T : IBackgroundTransferItem
		{
			throw new NotSupportedException();
		}

		public IAsyncValue<int> CanEnqueue(IScheduler scheduler, int count = 1)
		{
			throw new NotSupportedException();
		}

		internal IAsyncValue<IObservable<BackgroundTransferState>> Enqueue(BackgroundTransferItem item, IScheduler scheduler)
		{
			// The upload file is copied to a temporary location first; the database insert runs
			// only after that copy produces a value.
			return item.CopyUploadFileToTemp(scheduler)
				.Do(_ =>
				{
					lock (_sync)
					{
						InnerStart();

						// Asks for one free slot; false means the row count is still at or above
						// _maxItems after purging.
						if (!RemoveOlderItems(1))
						{
							throw new EnqueueLimitException(_maxItems);
						}

						// EnqueuedDate orders the queue, and InnerRemove uses its presence to know
						// whether a row exists.
						item.EnqueuedDate = DateTime.UtcNow;
						item.LastUpdateDate = DateTime.UtcNow;
						item.State = BackgroundTransferItem.ItemState.Enqueued;
						using (var dataContext = GetDataContext())
						{
							dataContext.Items.InsertOnSubmit(item);
							dataContext.SubmitChanges();
						}

						// Enqueue increments InQueueCount and Complete decrements it, so the
						// counter tracks items still waiting or running.
						GetInternalStats(item.Scope).InQueueCount += 1;

						// May start this item at once if fewer than five platform requests exist.
						TryStartNext();
					}
				})
				.Select(_ => Observable.Defer(() => GetStatusSubject(item)))
				.AsAsyncValue();
		}

		internal void Cancel(BackgroundTransferItem item)
		{
			lock (_sync)
			{
				InnerStart();

				// Complete moves the InQueue unit to Canceled.

				FindStatusSubject(item).Maybe(s => s.OnError(new CancelException()));

				Complete(item, BackgroundTransferItem.ItemState.Canceled);
			}
		}

		internal void Remove(BackgroundTransferItem item)
		{
			lock (_sync)
			{
				InnerStart();
				BackgroundTransferItem dbItem;
				using (BackgroundTransferDataContext dataContext = GetDataContext())
				{
					// The stored row, not the caller's copy, decides which branch runs.
					dbItem = dataContext.Items.FirstOrDefault(i => i.Id == item.Id);
				}
				if (dbItem == null) throw new InvalidOperationException("Item was already removed from transfer service");

				switch (dbItem.State)
				{
					case BackgroundTransferItem.ItemState.New:
						// New items have no row, so there is nothing to delete.
						break;
					case BackgroundTransferItem.ItemState.Enqueued:
						{
                            // Cancel sets the row to Canceled and adds one to CanceledCount;
                            // InnerRemove then subtracts that one again, so the net effect is
                            // InQueueCount minus one.
                            Cancel(dbItem);
							InnerRemove(dbItem);
							break;
						}
					case BackgroundTransferItem.ItemState.Completed:
					case BackgroundTransferItem.ItemState.Canceled:
					case BackgroundTransferItem.ItemState.Error:
						{
							InnerRemove(dbItem);
							break;
						}
				}
			}
		}

		private void Complete(BackgroundTransferItem item, BackgroundTransferItem.ItemState state)
		{
		    BackgroundTransferRequest bmRequest =
		        PhoneBackgroundTransferService.Find(item.RequestId ?? "dummyString");
		    
            bmRequest.Maybe(RemoveMsBackgroundTransferItem);

			// Only Enqueued items change state, so completing an item that has already finished
			// does not count it twice.
			if (item.State == BackgroundTransferItem.ItemState.Enqueued)
			{
				FindStatusSubject(item)
					.Maybe(i => _currentItemSubjects.Remove(i));

				using (BackgroundTransferDataContext dataContext = GetDataContext())
				{
					// The item is attached before it is modified, so the changes are submitted as
					// an update of the existing row.
					dataContext.Items.Attach(item);
					item.LastUpdateDate = DateTime.UtcNow;
					item.State = state;
					dataContext.SubmitChanges();
				}
				// For example, a finished upload moves one unit from InQueueCount to
				// CompletedCount.
				GetInternalStats(item.Scope).InQueueCount -= 1;
				switch (state)
				{
					case BackgroundTransferItem.ItemState.Completed:
						GetInternalStats(item.Scope).CompletedCount += 1;
						break;

					case BackgroundTransferItem.ItemState.Error:
						GetInternalStats(item.Scope).ErrorCount += 1;
						break;

					case BackgroundTransferItem.ItemState.Canceled:
						GetInternalStats(item.Scope).CanceledCount += 1;
						break;
				}
			}

			// Runs on every path so that a freed request slot is refilled.
			TryStartNext();
		}

		private void InnerRemove(BackgroundTransferItem item)
		{
			// Only enqueued items have a database row; for those, the row is deleted and the
			// counters are adjusted.
			if (item.EnqueuedDate.HasValue)
			{
				using (BackgroundTransferDataContext dataContext = GetDataContext())
				{
					dataContext.Items.Attach(item);
					dataContext.Items.DeleteOnSubmit(item);
					dataContext.SubmitChanges();
				}
				UpdateStatsOnRemove(item);
			}
			FindStatusSubject(item).Maybe(i => _currentItemSubjects.Remove(i));
			// Service is set before DeleteTempFiles because rows loaded from the database, such as
			// dbItem in Remove, arrive without it.
			item.Service = this;
			item.DeleteTempFiles();
		}

		private void UpdateStatsOnRemove(BackgroundTransferItem item)
		{
			// New and Enqueued items have no finished counter to decrement, and InQueueCount is
			// left unchanged here.
			switch (item.State)
			{
				case BackgroundTransferItem.ItemState.Completed:
					GetInternalStats(item.Scope).CompletedCount -= 1;
					break;

				case BackgroundTransferItem.ItemState.Canceled:
					GetInternalStats(item.Scope).CanceledCount -= 1;
					break;

				case BackgroundTransferItem.ItemState.Error:
					GetInternalStats(item.Scope).ErrorCount -= 1;
					break;
			}
		}

		private bool RemoveOlderItems(int neededSlots = 0)
		{
			DateTime limitDate = DateTime.UtcNow - _retentionDelay;
			int remaining;
			using (BackgroundTransferDataContext dataContext = GetDataContext())
			{
				remaining = dataContext.Items.Count();
				var itemsToDelete = dataContext.Items
					.Where(i => i.StateString != BackgroundTransferItem.ItemState.Enqueued.ToString() && i.EnqueuedDate <= limitDate)
					.ToArray();
				// For example, with a cap of 50, 48 rows and 2 expired rows, remaining is 46,
				// which is below the cap, so no further rows are taken.
				remaining -= itemsToDelete.Length;

				BackgroundTransferItem[] largeItemsToDelete = new BackgroundTransferItem[0];
				// For example, with 50 rows, none expired and neededSlots set to 1, the single
				// finished row with the oldest LastUpdateDate is taken, leaving 49. If all 50 rows
				// are Enqueued, nothing can be taken and the method returns false.
				if (remaining >= _maxItems)
				{
					largeItemsToDelete = dataContext.Items
						.Where(i => i.StateString != BackgroundTransferItem.ItemState.Enqueued.ToString())
						.OrderBy(i => i.LastUpdateDate)
						.Take(neededSlots - itemsToDelete.Length)
						.ToArray();
					remaining -= largeItemsToDelete.Length;
				}

				// Do applies UpdateStatsOnRemove to each deleted row, and ToArray forces it, so
				// the counters follow the deletions.
				var allToDelete = itemsToDelete.Concat(largeItemsToDelete).Do(UpdateStatsOnRemove).ToArray();
				dataContext.Items.DeleteAllOnSubmit(allToDelete);

				dataContext.SubmitChanges();
			}

			// True means there is room for at least one more insert.
			return remaining < _maxItems;
		}

		private void TryStartNext()
		{
			// At most five platform requests are started from here.
			if (PhoneBackgroundTransferService.Requests.Count() < 5)
			{
				BackgroundTransferItem newItem = null;
				BackgroundTransferRequest newRequest = null;
				using (var dataContext = GetDataContext())
				{
					// Picks the oldest Enqueued row that has not yet been given a request id.
					newItem = dataContext.Items
						.OrderBy(i => i.EnqueuedDate)
						.FirstOrDefault(i => i.RequestId == null && i.StateString == BackgroundTransferItem.ItemState.Enqueued.ToString());
					if (newItem != null)
					{
						newItem.Service = this;
						newRequest = newItem.ToTransferRequest();
						// Saves the changes that ToTransferRequest made on the tracked row.
						dataContext.SubmitChanges();
					}
				}

				if (newRequest != null)
				{
					// The subscription is made before Add, so events raised once the request is
					// added reach the subject.
					IDisposable subscription = Subscribe(newRequest, newItem);
					try
					{
                        PhoneBackgroundTransferService.Add(newRequest);
						lock (_sync)
						{
							_subscriptionsByRequestId.Add(newRequest.RequestId, subscription);
						}
					}
					catch (Exception e)
					{
						// The status subject is fetched before Complete removes it from the list;
						// the item is then counted as Error and its subscribers receive the
						// exception.
						subscription.Dispose();

						var target = GetStatusSubject(newItem);
						Complete(newItem, BackgroundTransferItem.ItemState.Error);
						target.OnError(e);
					}
				}
			}
		}

		private IDisposable Subscribe(BackgroundTransferRequest request, BackgroundTransferItem item)
		{
			var target = GetStatusSubject(item);

			var statusChanged =
				Observable.FromEventPattern<EventHandler<BackgroundTransferEventArgs>, BackgroundTransferEventArgs>(h => request.TransferStatusChanged += h, h => request.TransferStatusChanged -= h);
			var progressChanged =
				Observable.FromEventPattern<EventHandler<BackgroundTransferEventArgs>, BackgroundTransferEventArgs>(h => request.TransferProgressChanged += h, h => request.TransferProgressChanged -= h);
			var subscription = Observable
				.Merge(statusChanged, progressChanged)
				.Do(_ =>
				{
					if (request.TransferError != null)
					{
						// Throwing inside Do turns a transfer error into OnError for the handler
						// below.
						throw request.TransferError;
					}
				})
				.TakeWhile(_ => request.TransferStatus != TransferStatus.Completed)
				.Materialize()
				.Subscribe(notification =>
				{
					switch (notification.Kind)
					{
						case NotificationKind.OnNext:
							target.OnNext(request.ToTransferState());
							break;

						case NotificationKind.OnError:
							lock (_sync)
							{
								// Complete changes shared collections and counters, so it runs
								// under _sync.
								Complete(item, BackgroundTransferItem.ItemState.Error);
							}
							target.OnError(notification.Exception);
							break;

						case NotificationKind.OnCompleted:
							lock (_sync)
							{
								Complete(item, BackgroundTransferItem.ItemState.Completed);
							}
							// The final state carries the platform status code and is sent before
							// the subject completes.
							target.OnNext(BackgroundTransferState.CreateComplete(request.StatusCode));
							target.OnCompleted();
							break;
					}
				});

			
			// Raise an event for the service global status listener
			_scopes.GetValueOrDefault(item.Scope).Maybe(s => s.OnNext(target));
			return subscription;
		}

		private BackgroundTransferDataContext GetDataContext()
		{
			// A new context is created for each operation, and the caller disposes it.
			var dataContext = new BackgroundTransferDataContext(_connectionString);
			dataContext.Initialize(1);
			return dataContext;
		}

		private BackgroundTransferItemStatusSubject FindStatusSubject(BackgroundTransferItem item)
		{
			return _currentItemSubjects.FirstOrDefault(progress => progress.Item.Equals(item));
		}

		private BackgroundTransferItemStatusSubject GetStatusSubject(BackgroundTransferItem item)
		{
			// Adds a new subject for the item when none matches.
			return _currentItemSubjects.FindOrCreate(progress => progress.Item.Equals(item), () => new BackgroundTransferItemStatusSubject(item));
		}
		// if request is null, this method will really on persisted item state to compute the observable
		private IBackgroundTransferItemStatusObservable GetStatusObservable(BackgroundTransferItem item, BackgroundTransferRequest request = null)
		{
			switch (item.State)
			{
				case BackgroundTransferItem.ItemState.New:
				case BackgroundTransferItem.ItemState.Enqueued:
					return GetStatusSubject(item);

				case BackgroundTransferItem.ItemState.Completed:
					// GetQueue passes no request, so the status code here is null.
					return new BackgroundTransferItemStatusObservable(item, Observable.Return(BackgroundTransferState.CreateComplete(request.SelectOrDefault(r => (long?)r.StatusCode))));

				case BackgroundTransferItem.ItemState.Canceled:
					return new BackgroundTransferItemStatusObservable(item, Observable.Throw<BackgroundTransferState>(new CancelException()));

				case BackgroundTransferItem.ItemState.Error:
					// Stored rows keep no error details, so a plain Exception is replayed.
					return new BackgroundTransferItemStatusObservable(item, Observable.Throw<BackgroundTransferState>(new Exception()));
			}

			// Fallback for any state value not handled above.
			return GetStatusSubject(item);
		}

		internal void MoveDownloadedFile(string downloadFileName, string destinationFilename)
		{
			StorageService.MoveFile(downloadFileName, destinationFilename);
		}
	}
}
