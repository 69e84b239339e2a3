/*
 * Turns an asynchronous source of TSource into TResult values for a view, publishing each value on
 * Value and a lifecycle state on State. ViewInitialized starts the work, either at once or when
 * the initialization gate opens. It then either follows a dependency's values or schedules an
 * automatic first fetch. InvokeFetch queues work on the thread pool, sets Waiting or Refreshing
 * and calls _fetch. _fetch picks a cache-only read, the starting data, or a refresh read, and
 * swaps in the new subscription. The Fetch command and RefreshTrigger re-enter this same path, and
 * all of it shares _gotFirstValue, _startingData, _lastDependencyValue and CurrentState.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions
{
	using System;
	using System.Windows.Input;
	using Client.Commands;
	using Concurrency;
	using velneNex.Umbrella.Extensions;
	using velneNex.Umbrella.Logging;
	using Observables;
	using System.Reactive;
	using System.Reactive.Concurrency;
	using System.Reactive.Disposables;
	using System.Reactive.Linq;
	using System.Reactive.Subjects;
	using Services.Diagnostics;
	using Web.Query.Cache;

	[System.Diagnostics.DebuggerDisplay("AVVM '{Name}' #{InstanceNo}")]
	public sealed class AsyncValueViewModel<TSource, TResult> : IAsyncValueViewModel<TResult>
		where TSource : class
	{
		private static readonly ILog _log = LogManager.GetLogger(typeof(AsyncValueViewModel<TSource, TResult>));

		/// <summary>
		/// Taken from a static counter at construction; static fields of a generic class are
		/// separate per closed type, so numbering restarts at 1 for each TSource/TResult pair.
		/// </summary>
		public readonly long InstanceNo = nextInstanceNo++;

		private static long nextInstanceNo = 1;

		/// <summary>
		/// Receives _lastDependencyValue, which is null when there is no dependency or it has not
		/// emitted yet, and builds the source observable for one fetch.
		/// </summary>
		private readonly Func<object, IAsyncValue<TSource>> _asyncValueFactory;
		private readonly IAsyncValueViewModel _dependency;
		private readonly IScheduler _fetchScheduler;
		private readonly Func<TResult, bool> _isEmptyPredicate;
		private readonly ISchedulers _schedulers;
		private readonly Func<TSource, TResult> _toResult;
		private readonly Func<TSource> _startingDataSelector;
		/// <summary>
		/// When true, starting data is shown and no cache-only follow-up fetch is scheduled after
		/// it.
		/// </summary>
		private readonly bool _startingDataIsFinal;
		/// <summary>
		/// Non-null enables the automatic first fetch after initialization; the constructor rejects
		/// null when a dependency is given.
		/// </summary>
		private readonly TimeSpan? _autoFetchDelayOnInitialized;
		private readonly TimeSpan? _autoRefreshDelay;
		private readonly string _name;
		private readonly IInitializationGate _initGate;
		private readonly CachePolicy _refreshCachePolicy;
		private readonly Action<TResult> _onRemoveValue;
		/// <summary>
		/// Holds the one live source subscription; assigning a new Disposable disposes the previous
		/// one, which also fires that source's Finally handler.
		/// </summary>
		private readonly SerialDisposable _currentSubscription = new SerialDisposable();
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		/// <summary>
		/// Written by the dependency value subscription; _dependencyValuePresent decides whether
		/// the Fetch command re-fetches here or asks the dependency to fetch first.
		/// </summary>
		private object? _lastDependencyValue;
		private bool _dependencyValuePresent;
		private AsyncValueDataState _currentState;
		/// <summary>
		/// Every assignment is pushed to _state, even when the value is unchanged. An
		/// ObjectDisposedException from a disposed subject is logged and swallowed, so late
		/// callbacks after Dispose do not throw.
		/// </summary>
		public AsyncValueDataState CurrentState
		{
			get => _currentState;
			private set
			{
				_currentState = value;

				try
				{
					_state.OnNext(value);
				}
				catch (ObjectDisposedException ode)
				{
					_log.Warn("AVVM state changed after disposed.", ode);
				}

				if (_log.IsDebugEnabled)
				{
					_log.DebugFormat("AVVM.{0} state={1}", Name, value);
				}
			}
		}

		/// <summary>
		/// Set once a non-empty value is published. It selects Refreshing over Waiting, decides
		/// whether refresh errors are hidden, and drops the cache max-age after the first value.
		/// </summary>
		private bool _gotFirstValue;

		private readonly TimeSpan? _cacheOnlyMaxAge;
		private bool _disposed;
		private readonly ReplaySubject<AsyncValueDataState> _state;
		private readonly SerialReplaySubject<ValueContext> _value;
		private readonly ISubject<Exception> _error = new Subject<Exception>();

		private ICommand? fetch;

		/// <summary>
		/// Filled from the selector in ViewInitialized and cleared whenever real data arrives or
		/// the follow-up fetch is scheduled.
		/// </summary>
		private TSource? _startingData;
		private bool _startFromCache;
		private bool _showErrorWhenValuePresent;

		internal AsyncValueViewModel(
			string name,
			Func<object, IAsyncValue<TSource>> asyncValueFactory,
			IAsyncValueViewModel dependency,
			Func<TResult, bool> isEmptyPredicate,
			ISchedulers schedulers,
			Func<TSource> startingDataSelector,
			bool startingDataIsFinal,
			TimeSpan? autoFetchDelayOnInitialized,
			Func<TSource, TResult> toResult,
			IInitializationGate initGate,
			bool startFromCache,
			bool showErrorWhenValuePresent,
			TimeSpan? cacheOnlyMaxAge,
			TimeSpan? autoRefreshDelay,
			CachePolicy refreshCachePolicy,
			Action<TResult> onRemoveValue)
		{
			if (asyncValueFactory == null)
				throw new ArgumentNullException("asyncValueFactory");
			// Without an automatic fetch delay, nothing would ever subscribe to the dependency in
			// a way that triggers fetching, so this combination is refused up front.
			if (autoFetchDelayOnInitialized == null && dependency != null)
				throw new NotSupportedException("Manual Refresh mode with a dependency is not supported by AVVM (yet).");

			_name = name ?? "Unnamed";
			_asyncValueFactory = asyncValueFactory;
			_dependency = dependency;
			// Fetch work and the resulting state changes run on the thread pool, not on the thread
			// that called Fetch or ViewInitialized.
			_fetchScheduler = schedulers.ThreadPool;
			_isEmptyPredicate = isEmptyPredicate;
			_schedulers = schedulers;
			_startingDataSelector = startingDataSelector;
			_startingDataIsFinal = startingDataIsFinal;
			_autoFetchDelayOnInitialized = autoFetchDelayOnInitialized;
			_toResult = toResult;
			_initGate = initGate;
			_cacheOnlyMaxAge = cacheOnlyMaxAge;
			_autoRefreshDelay = autoRefreshDelay;
			_startFromCache = startFromCache;
			_refreshCachePolicy = refreshCachePolicy;
			_onRemoveValue = onRemoveValue;
			_showErrorWhenValuePresent = showErrorWhenValuePresent;

			// The buffer of one replays the current state to late subscribers, such as the Fetch
			// command's can-execute gate.
			_state = new ReplaySubject<AsyncValueDataState>(1, schedulers.ThreadPool);
			_state.DisposeWith(_disposables);
			_value = new SerialReplaySubject<ValueContext>(schedulers.ThreadPool);
			_value.DisposeWith(_disposables);

			// Starting in NotInitialized lets the guard in ViewInitialized accept the first call.
			CurrentState = AsyncValueDataState.NotInitialized;

			// Without a gate, initialization runs inside the constructor, so RefreshTrigger is
			// still null here and never subscribed for such instances.
			if (initGate == null)
			{
				this.ViewInitialized();
			}
		}

		public ICommand Fetch
		{
			get
			{
				return Lazy.Get(
					ref fetch,
					() =>
					{
						// The command is enabled only while the state is not waiting and the init
						// gate is opened or destroyed; the initial gate status is taken from the
						// current state.
						var fetch = new ReactiveCommand<object>(
							_schedulers,
							CompositeInitializationGate.Build(
								this._state.Select(state => !state.IsWaiting()).ToGate(this._currentState.IsWaiting() ? GateStatus.Closed : GateStatus.Opened),
								this._initGate
							).ToObservable().Select(state => state == GateStatus.Opened || state == GateStatus.Destroyed),
							_ =>
							{
								// If the dependency has not produced a value yet, fetching the
								// dependency is enough: its next value reaches the Value
								// subscription in ViewInitialized, which calls InvokeFetch here.
								if (_dependency != null && !_dependencyValuePresent)
								{
									if (_log.IsDebugEnabled)
									{
										_log.DebugFormat("AVVM.{0} Explicit execute", this.Name);
									}

									_dependency.Fetch.Execute(null);
								}
								else
								{
									// Force reload
									this.InvokeFetch(false, CachePolicy.NoCache);
								}
							},
							Actions<Exception>.Null);
						fetch.DisposeWith(_disposables);
						return fetch;
					}
				);
			}
		}

		/// <summary>
		/// Three branches: a cache-only read, replaying starting data, or a read using
		/// _refreshCachePolicy. Each source branch replaces _currentSubscription with its new
		/// subscription.
		/// </summary>
		private void _fetch(CachePolicy cachePolicy)
		{
			// Will cancel current subscription as soon as the new one is subscribed.
			// This ensure the dependency on the `_lastDependencyValue` gets fully evaluated.
			_currentSubscription.Disposable = null;

			if (cachePolicy == CachePolicy.CacheOnly)
			{
				if (_log.IsDebugEnabled)
				{
					_log.DebugFormat("AVVM.{0} subscribe CacheOnly", this.Name);
				}

				// The max age applies only before the first value. For example, a first call with
				// _cacheOnlyMaxAge set gives a non-null ttl and shows cached data as ValuePresent.
				// Later calls get a null ttl, show cached data as Refreshing, and rely on the
				// NoCache follow-up from Finally.
				var ttl = _gotFirstValue ? null : _cacheOnlyMaxAge;

				using (var @lock = new QueryCacheTransaction(CachePolicy.CacheOnly, ttl))
				{
					IAsyncValue<TSource> sourceValue;
					using (Performance.Measure(Name + ".CacheOnly.Build"))
					{
						sourceValue = _asyncValueFactory(_lastDependencyValue);
					}

					using (Performance.Measure(Name + ".CacheOnly.Subscribe"))
					{
						// Finally runs on completion, error or disposal of this subscription, so
						// the no-value fallback also runs when a newer fetch replaces it.
						_currentSubscription.Disposable = sourceValue
							.Select(x => _toResult(x))
							.Finally(() =>
							{
								// When we got a value, do nothing. We still have to wait for NoCache result to be available.
								if (ttl != null && CurrentState.IsCompleted())
								{
									return;
								}

								// No value for CacheOnly.

								if (_dependency == null)
								{
									using (Performance.Measure(Name + ".NoCache"))
									{
										this._fetch(CachePolicy.NoCache);
									}
								}

								// Still Waiting means nothing was shown, so the state falls back
								// to Initialized rather than staying busy.
								if (CurrentState == AsyncValueDataState.Waiting)
								{
									if (_log.IsDebugEnabled)
									{
										_log.DebugFormat("AVVM subscription canceled.");
									}

									CurrentState = AsyncValueDataState.Initialized;
								}
							})
							.Subscribe(
								next =>
								{
									if (ttl != null)
									{
										if (_isEmptyPredicate != null && _isEmptyPredicate(next))
										{
											_value.OnNext(new ValueContext(null, CachePolicy.CacheOnly));
											CurrentState = AsyncValueDataState.Empty;
										}
										else
										{
											this._gotFirstValue = true;
											_value.OnNext(new ValueContext(next, CachePolicy.CacheOnly));
											CurrentState = AsyncValueDataState.ValuePresent;
											_startingData = null;
											// Schedules one NoCache refresh after the delay for a
											// fresh cache hit; the scheduled item is disposed
											// along with the instance.
											if (_autoRefreshDelay != null && _dependency == null)
											{
												_fetchScheduler
													.Schedule(
														_autoRefreshDelay.Value,
														() =>
														{
															CurrentState = AsyncValueDataState.Refreshing;
															using (Performance.Measure(Name + ".NoCache"))
															{
																this._fetch(CachePolicy.NoCache);
															}
														})
													.DisposeWith(_disposables);
											}
										}
									}
									else
									{
										// Without ttl, an empty cache result keeps the view
										// Waiting for the network, and a cached value is shown as
										// Refreshing until fresh data replaces it.
										if (_isEmptyPredicate != null && _isEmptyPredicate(next))
										{
											CurrentState = AsyncValueDataState.Waiting;
										}
										else
										{
											_startingData = null; // Invalidate data
											this._gotFirstValue = true;
											_value.OnNext(new ValueContext(next, CachePolicy.CacheOnly));
											CurrentState = AsyncValueDataState.Refreshing;
										}
									}
								},
								error =>
								{
									// A cache error is not surfaced; the state stays Waiting and
									// the Finally handler decides the next step.
									CurrentState = AsyncValueDataState.Waiting;
								},
								() =>
								{
									if (!_gotFirstValue && CurrentState != AsyncValueDataState.Refreshing)
									{
										CurrentState = AsyncValueDataState.Waiting;
									}
								});
					}
				}
			}
			else if (_startingData != null)
			{
				// AsyncValueDataState.State is never emitted if state is already AsyncValueDataState.ValuePresent
				if (CurrentState != AsyncValueDataState.ValuePresent)
				{
					// Starting data is emitted as if it came from the cache.
					_value.OnNext(new ValueContext(_startingData, CachePolicy.CacheOnly));
					CurrentState = AsyncValueDataState.ValuePresent;
				}

				// Clearing _startingData before the nested call makes it take the CacheOnly branch
				// instead of coming back into this one.
				if (!_startingDataIsFinal)
				{
					_fetchScheduler
						.Schedule(() =>
						{
							CurrentState = AsyncValueDataState.Refreshing;
							_startingData = null; // Invalidate data.
							using (Performance.Measure(Name + ".CacheOnly"))
							{
								this._fetch(CachePolicy.CacheOnly);
							}
						})
						.DisposeWith(_disposables);
				}
			}
			else
			{
				if (_log.IsDebugEnabled)
				{
					_log.DebugFormat("AVVM.{0} subscribe NoCache", this.Name);
				}

				// We dont need the NoCache scope to be locked here (because if all the code is synchronous, there is not point:
				// the receiving code would be executed before releasing the lock).
				using (var cacheTransaction = new QueryCacheTransaction(this._refreshCachePolicy))
				{
					IAsyncValue<TSource> sourceValue;
					using (Performance.Measure(Name + ".NoCache.Build"))
					{
						sourceValue = _asyncValueFactory(_lastDependencyValue);
					}

					using (Performance.Measure(Name + ".NoCache.Subscribe"))
					{
						_currentSubscription.Disposable = sourceValue
							.Select(x => _toResult(x))
							.Finally(() =>
							{
								// Still Refreshing when the subscription ends means no result
								// arrived, for example when a newer fetch replaced it, so the
								// state returns to Initialized.
								if (CurrentState == AsyncValueDataState.Refreshing)
								{
									if (_log.IsDebugEnabled)
									{
										_log.DebugFormat("AVVM subscription canceled (nocache).");
									}

									CurrentState = AsyncValueDataState.Initialized;
								}
							})
							.Subscribe(
								next =>
								{
									if (_isEmptyPredicate != null && _isEmptyPredicate(next))
									{
										// An empty result is published as a null value so views
										// clear what they show.
										_value.OnNext(new ValueContext(null, this._refreshCachePolicy));
										CurrentState = AsyncValueDataState.Empty;
									}
									else
									{
										this._gotFirstValue = true; // Note: Theorically, Refreshing is also first value otherwise CacheOnly would have been used
										_value.OnNext(new ValueContext(next, this._refreshCachePolicy));
										CurrentState = AsyncValueDataState.ValuePresent;
									}
								},
								error =>
								{
									// Once a value is shown, refresh errors are only logged and
									// the old value stays, unless _showErrorWhenValuePresent is
									// set.
									if (this._gotFirstValue && !_showErrorWhenValuePresent)
									{
										if (_log.IsDebugEnabled)
										{
											_log.DebugFormat("Ignoring error, displaying existing value");
										}

										this.CurrentState = AsyncValueDataState.ValuePresent;
									}
									else
									{
										((IObserver<Exception>)_error).OnNext(error);
										CurrentState = AsyncValueDataState.Error;
									}
								},
										() =>
										{
											// Note: Cancellation is handled by Finally()
											if (!this._gotFirstValue)
											{
												_value.OnNext(new ValueContext(null, this._refreshCachePolicy));
												CurrentState = AsyncValueDataState.Empty;
											}
										});
					}
				}
			}
		}

		public IObservable<AsyncValueDataState> State => _state;

		/// <summary>
		/// Read only in ViewInitialized, so it must be set before that call to have any effect.
		/// </summary>
		public IObservable<Unit> RefreshTrigger
		{
			get;
			set;
		}

		public IObservable<ValueContext> Value => _value;

		public IObservable<Exception> Error => _error;

		public string Name => _name;

		public bool IsDisposed => _disposed;

		/// <summary>
		/// Publishes a null value and Empty without cancelling any running subscription.
		/// </summary>
		public void Clear()
		{
			this._value.OnNext(new ValueContext(null, CachePolicy.CacheOnly));
			CurrentState = AsyncValueDataState.Empty;
		}

		public void ViewInitialized()
		{
			// The lock and the state check make only the first call proceed; later calls return
			// without effect.
			lock (this)
			{
				if (CurrentState != AsyncValueDataState.NotInitialized)
				{
					return;
				}

				CurrentState = AsyncValueDataState.Initialized;
			}

			if (_startingDataSelector != null)
			{
				// Selected before inner runs, so the first InvokeFetch already counts it as a
				// present value.
				_startingData = _startingDataSelector();
			}

			// Runs immediately or once the init gate opens, and skips all work if the instance was
			// disposed in the meantime.
			void inner()
			{
				if (_disposed)
				{
					return;
				}

				if (_dependency != null)
				{
					_dependency
						.Value
						.Subscribe(x =>
						{
							_lastDependencyValue = x.Value;
							_dependencyValuePresent = true;

							if (_log.IsDebugEnabled)
							{
								_log.DebugFormat("AVVM.{0} InvokeFetch from dependency", this.Name);
							}

							// Each dependency value triggers a fetch here. Values not read from
							// the cache-only path wait _autoRefreshDelay first, while cache-only
							// values refetch at once with the same policy.
							if (x.CachePolicy != CachePolicy.CacheOnly && _autoRefreshDelay != null)
							{
								_fetchScheduler.Schedule(_autoRefreshDelay.Value, () => InvokeFetch(false, x.CachePolicy)).DisposeWith(_disposables);
							}
							else
							{
								InvokeFetch(false, x.CachePolicy);
							}
						})
						.DisposeWith(_disposables);
					_dependency
						.State
						.Subscribe(x =>
						{
							// Only Empty, Waiting and Refreshing are mirrored; the dependency's
							// other states leave this instance's state alone.
							switch (x)
							{
								case AsyncValueDataState.Empty:
									CurrentState = AsyncValueDataState.Empty;
									break;
								case AsyncValueDataState.Waiting:
									CurrentState = AsyncValueDataState.Waiting;
									break;
								case AsyncValueDataState.Refreshing:
									CurrentState = AsyncValueDataState.Refreshing;
									break;
							}
						})
						.DisposeWith(_disposables);

					// Initializing dependency is deferred to AFTER we've subscribed to it.
					_dependency.ViewInitialized();
				}
				else
				{
					// Start fetch
					if (_autoFetchDelayOnInitialized != null)
					{
						// Without a dependency, the automatic first fetch reads from the cache
						// first when _startFromCache is set, otherwise from the network.
						InvokeFetch(true, this._startFromCache ? CachePolicy.CacheOnly : CachePolicy.NoCache);
					}
				}

				if (this._onRemoveValue != null)
				{
					// Each replaced value reported by PreviousValues is handed to _onRemoveValue;
					// errors in that stream are only logged.
					this
						._value
						.PreviousValues
						.Do(context => this._onRemoveValue((TResult)context.Value))
						.Subscribe(_ => { }, e => this.Log().Warn("Removed values subscription failed", e))
						.DisposeWith(this._disposables);
				}
			}

			if (this.RefreshTrigger != null)
			{
				// Each trigger emission executes the Fetch command, following the same path as a
				// manual refresh.
				this.RefreshTrigger.Subscribe(_ => this.Fetch.Execute(null)).DisposeWith(_disposables);
			}

			// If the gate is still closed, all startup work waits for it to open.
			if (_initGate != null && _initGate.IsClosed())
			{
				_initGate.OnOpened(() => inner());
			}
			else
			{
				inner();
			}
		}

		private void InvokeFetch(bool onInitialization, CachePolicy cachePolicy)
		{
			if (_disposed)
			{
				_log.DebugFormat("AVVM.{0} InvokeFetch({1}, {2}) NOT EXECUTED : avvm was disposed.", this.Name, onInitialization, cachePolicy);
				return;
			}

			if (_log.IsDebugEnabled)
			{
				_log.DebugFormat("AVVM.{0} InvokeFetch({1}, {2})", this.Name, onInitialization, cachePolicy);
			}

			// Starting data counts as a shown value, so a view with starting data sees Refreshing
			// instead of Waiting. For example, _gotFirstValue false with non-null _startingData
			// gives Refreshing.
			var gotFirstValue = _gotFirstValue || _startingData != null;
			AsyncValueDataState fetchingState = gotFirstValue ? AsyncValueDataState.Refreshing : AsyncValueDataState.Waiting;

			if (onInitialization)
			{
				// Only called with onInitialization true when _autoFetchDelayOnInitialized is set,
				// either by the caller in ViewInitialized or by the re-run below, so the
				// null-forgiving access holds.
				_fetchScheduler
					.Schedule(_autoFetchDelayOnInitialized!.Value, () =>
					{
						// If the gate closed again before the delay ran out, the whole call is
						// re-run after it opens, which schedules the delay again.
						if (_initGate != null && _initGate.IsClosed())
						{
							_initGate.OnOpened(() => InvokeFetch(true, cachePolicy));
						}
						else
						{
							if (_log.IsDebugEnabled)
							{
								_log.DebugFormat("AVVM.{0} Fetch scheduled", this.Name);
							}

							CurrentState = fetchingState;

							using (Performance.Measure(Name + "." + cachePolicy))
							{
								this._fetch(cachePolicy);
							}
						}
					})
					.DisposeWith(_disposables);
			}
			else
			{
				// Manual and dependency-driven fetches are queued without delay, still on the
				// thread pool.
				_fetchScheduler
					.Schedule(() =>
					{
						CurrentState = fetchingState;

						using (Performance.Measure(Name + "." + cachePolicy))
						{
							this._fetch(cachePolicy);
						}
					})
					.DisposeWith(_disposables);
			}
		}

		public void Dispose()
		{
			// Repeated calls do nothing after the first.
			if (_disposed)
			{
				return;
			}

			_disposed = true;

			if (_log.IsDebugEnabled)
			{
				_log.DebugFormat("Disposing AVVM");
			}

			// Publishing NotInitialized before teardown lets observers see a final state while the
			// subject is still open.
			CurrentState = AsyncValueDataState.NotInitialized;

			_currentSubscription.SafeDispose();
			_state.OnCompleted();
			_state.OnCompleted();

			// Disposes everything registered with DisposeWith, including both subjects, the
			// command, subscriptions and pending scheduled fetches.
			_disposables.Dispose();
		}
	}
}
