/*
 * Creates and caches async value view models for one owner view model, keyed by the selector
 * string, so every request for the same name returns the first instance created. Models made
 * through a builder start from the static defaults, then the optional DefaultBuilder, then the
 * caller's factory, and only then get the name and gate. Each one built this way is announced on
 * RegisteredViewModels. Decorator types wrap an existing model to combine its values with another
 * source or with a command. Dispose releases every cached model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Windows.Input;
using velneNex.Umbrella.Client;
using velneNex.Umbrella.Collections;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Web.Query;
using velneNex.Umbrella.Web.Query.Cache;

namespace velneNex.Umbrella.Presentation.Light.Extensions
{
	public class AsyncValueViewModelProvider : IViewModelExtension, IDisposable
	{
		/// <summary>
		/// Runs on every provider in its constructor; it starts as identity and AppendBuilder wraps
		/// it. The constructor discards the returned provider, so builders must change the instance
		/// they are given.
		/// </summary>
		private static Func<AsyncValueViewModelProvider, AsyncValueViewModelProvider> _providerBuilder;
		/// <summary>
		/// Completed when the owner's subscriptions are disposed, which ends every subscription to
		/// RegisteredViewModels.
		/// </summary>
		private Subject<IAsyncValueViewModel> _registeredViewModels = new Subject<IAsyncValueViewModel>();
		/// <summary>
		/// One model per name for the provider's lifetime. A later request with the same name gets
		/// the cached instance, whatever factory it passes. The cast in FindOrCreate throws
		/// InvalidCastException if the cached model has a different result type.
		/// </summary>
		private readonly SynchronizedDictionary<string, IAsyncValueViewModel> _cache = new SynchronizedDictionary<string, IAsyncValueViewModel>();    

		#region Static
		/// <summary>
		/// These defaults are read each time a builder is created, so changing them later affects
		/// only models created afterwards.
		/// </summary>
		static AsyncValueViewModelProvider()
		{
			_providerBuilder = (p) => p;
			DefaultStartFromCache = true;
			DefaultAutoFetch = TimeSpan.FromMilliseconds(175);
			DefaultAutoRefresh = TimeSpan.FromSeconds(1);
			DefaultCacheOnlyMaxAge = TimeSpan.FromDays(7);
			AllowUIThreadCreation = true;
		}

		public static TimeSpan? DefaultAutoFetch { get; set; }
		public static TimeSpan? DefaultAutoRefresh { get; set; }
		public static TimeSpan? DefaultCacheOnlyMaxAge { get; set; }
		public static bool DefaultStartFromCache { get; set; }
		public static bool AllowUIThreadCreation { get; set; }

		/// <summary>
		/// Later builders run after earlier ones. After AppendBuilder(a) then AppendBuilder(b), the
		/// constructor calls b(a(p)). Providers already constructed are not reconfigured.
		/// </summary>
		public static void AppendBuilder(Func<AsyncValueViewModelProvider, AsyncValueViewModelProvider> build)
		{
			var previousBuilder = _providerBuilder;
			_providerBuilder = provider => build(previousBuilder(provider));
		}
		#endregion


		public AsyncValueViewModelProvider(ViewModelBase owner)
		{
			// Owner is set before the builder chain runs, so builders can read it.
			Owner = owner;
			owner.Subscriptions.Add(Actions.ToDisposable(() => _registeredViewModels.OnCompleted()));
			_providerBuilder(this);
		}

		public ISchedulers DefaultSchedulers { get; set; }
		public ViewModelBase Owner { get; private set; }
		public IInitializationGate Gate { get; set; }
		public Func<IAsyncValueViewModelBuilder, IAsyncValueViewModelBuilder> DefaultBuilder { get; set; }

		public IObservable<IAsyncValueViewModel> RegisteredViewModels { get { return _registeredViewModels; } }

		/// <summary>
		/// ToResult and Name are assigned after the caller's factory, so any ToResult the factory
		/// sets is replaced by identity.
		/// </summary>
		public IAsyncValueViewModel<T> Get<T>(string selector, Func<IAsyncValueViewModelBuilder<T, T>, IAsyncValueViewModelBuilder<T, T>> vmFactory)
			where T : class
		{
			var name = selector;
			return FindOrCreate<T, T>(name, bld =>
			{
				var builder = vmFactory(bld);
				builder.ToResult = x => x;
				builder.Name = name;
				return builder;
			});
		}

		/// <summary>
		/// Unlike the single-type overload, the caller's factory must set ToResult, or ToSource
		/// throws InvalidOperationException.
		/// </summary>
		public IAsyncValueViewModel<TResult> Get<TSource, TResult>(string selector, Func<IAsyncValueViewModelBuilder<TSource, TResult>, IAsyncValueViewModelBuilder<TSource, TResult>> vmFactory)
			where TSource : class
		{
			var name = selector;
			return FindOrCreate(name, vmFactory);
		}

		/// <summary>
		/// Adapters are made directly, not through a builder. They get no defaults, gate or
		/// dispatcher check, and are not announced on RegisteredViewModels.
		/// </summary>
		public IAsyncValueViewModel<TResult> GetDecorator<TSource, TResult>(string selector, IAsyncValueViewModel<TSource> source, Func<TSource, TResult> toResult, Func<TResult, bool> emptyPredicate = null)
		{
			var name = selector;
			return FindOrCreate(name, () => new AsyncValueViewModelAdapter<TSource, TResult>(name, source, toResult, emptyPredicate));
		}

		public IAsyncValueViewModel<TResult> GetSourceDecorator<TSource1, TSource2, TResult>(
			string selector,
			IAsyncValueViewModel<TSource1> avvm,
			Func<IAsyncValue<TSource2>> source,
			Func<TSource1, TSource2, TResult> toResult,
			Func<TResult, bool> emptyPredicate = null)
		{
			var name = selector;
			return FindOrCreate(name, () => new AsyncValueViewModelSourceDecorator<TSource1, TSource2, TResult>(name, avvm, source, toResult, emptyPredicate));
		}

		/// <summary>
		/// The builder delegate is invoked only on the first request for this name; later requests
		/// ignore it and return the cached model.
		/// </summary>
		public IAsyncValueViewModel<TResult> GetSourceDecorator<TSource, TResult>(
			string selector,
			IAsyncValueViewModel<TSource> avvm,
			Func<IAsyncValueViewModel<TSource>, IAsyncValueViewModel<TResult>> builder)
		{
			var name = selector;
			return FindOrCreate(name, () => builder(avvm));
		}


		#region Private Members
		/// <summary>
		/// Order matters. Defaults come first so DefaultBuilder and then the caller can override
		/// them. The name is set afterwards so neither can change the cache key. The gate is added
		/// last so it is always included.
		/// </summary>
		private IAsyncValueViewModel<TResult> FindOrCreate<TSource, TResult>(string name, Func<IAsyncValueViewModelBuilder<TSource, TResult>, IAsyncValueViewModelBuilder<TSource, TResult>> vmFactory)
			where TSource : class
		{
			return FindOrCreate(name, () =>
			{
				ValidateDispatcherCreation(name);
				IAsyncValueViewModelBuilder<TSource, TResult> builder = new Builder<TSource, TResult>
				{
					Schedulers = DefaultSchedulers,
					AutoFetchDelay = DefaultAutoFetch,
					AutoRefreshDelay = DefaultAutoRefresh,
					StartFromCache = DefaultStartFromCache,
					CacheOnlyMaxAge = DefaultCacheOnlyMaxAge,
					Owner = Owner
				};

				if (DefaultBuilder != null)
					builder = (IAsyncValueViewModelBuilder<TSource, TResult>)DefaultBuilder(builder);

				builder = vmFactory(builder);
				builder.Name = name;

				if (Gate != null)
					builder.InitGates.Add(Gate);

				var result = builder.ToSource();
				// Runs only inside the cache's creation delegate, so cache hits raise no
				// notification.
				_registeredViewModels.OnNext(result);
				return result;
			});
		}

		private IAsyncValueViewModel<T> FindOrCreate<T>(string name, Func<IAsyncValueViewModel<T>> factory)
		{
			return (IAsyncValueViewModel<T>)_cache.FindOrCreate(name, () => factory());
		}
		#endregion

		/// <summary>
		/// Disposes every cached model and empties the cache inside the cache's lock. It does not
		/// complete RegisteredViewModels; that happens when the owner's subscriptions are disposed.
		/// </summary>
		public void Dispose()
		{
			_cache.Lock.Read(c =>
				{
					c.ForEach(a => a.Value.Dispose());
					c.Clear();
				});
		}

		/// <summary>
		/// Takes effect only when DEBUG is defined, and checks only while a debugger is attached.
		/// It skips two frames, then throws if none of the remaining frames is a method other than
		/// the getter named "get_" + propertyName.
		/// </summary>
		[Conditional("DEBUG")]
		private void IsValidProperty(string propertyName)
		{
			if (Debugger.IsAttached)
			{
				var frames = new StackTrace().GetFrames().Skip(2)
					.Select(frame => new { frame, method = frame.GetMethod() as MethodInfo })
					.Where(a => a.method != null && "get_" + propertyName != a.method.Name)
					.Select(a => a.frame);
				if (frames.None())
					throw new InvalidOperationException(propertyName + " is not a valid command name for this context");
			}
		}

		private void ValidateDispatcherCreation(string name)
		{
			// When UI-thread creation is disallowed, the check throws first. When it is allowed,
			// creation on the dispatcher only logs a warning, and only with a debugger attached.
			CanCreateAVVM(name);
			if (AllowUIThreadCreation && Debugger.IsAttached && DesignTimeHelper.HasDispatcherAccess)
				Owner.Log().WarnFormat("The AVVM is created on the Dispatcher for the {0} ViewModel. Use dynamic properties declared in the builder of the view model.", Owner.GetType().FullName);
		}

		private void CanCreateAVVM(string name)
		{
			if (!AllowUIThreadCreation && DesignTimeHelper.HasDispatcherAccess)
				throw new UnauthorizedAccessException(("The AVVM {0} should not be called on the Dispatcher for {1}." + "Use dynamic properties declared in the builder of the view model.").InvariantCultureFormat(name, Owner.GetType().FullName));
		}

		/// <summary>
		/// Collects the settings for one model. Refresh defaults to no cache, and errors stay
		/// hidden while a value is present.
		/// </summary>
		private class Builder<TSource, TResult> : IAsyncValueViewModelBuilder<TSource, TResult>
			where TSource : class
		{
			public Builder()
			{
				this.InitGates = new List<IInitializationGate>();
				this.RefreshTriggerFactories = new List<Func<IAsyncValueViewModel, IObservable<Unit>>>();
				this.RefreshCachePolicy = CachePolicy.NoCache;
				this.ShowErrorWhenValuePresent = false;
			}

			public IAsyncValueViewModel Dependency { get; set; }
			public ISchedulers Schedulers { get; set; }
			public Func<object, IAsyncValue<TSource>> AsyncValueFactory { get; set; }
			public Func<TResult, bool> EmptyPredicate { get; set; }
			public Func<TSource> StartingDataSelector { get; set; }
			public bool StartingDataIsFinal { get; set; }
			public TimeSpan? AutoFetchDelay { get; set; }
			public Func<TSource, TResult> ToResult { get; set; }
			public bool StartFromCache { get; set; }
			public TimeSpan? CacheOnlyMaxAge { get; set; }
			public TimeSpan? AutoRefreshDelay { get; set; }
			public CachePolicy RefreshCachePolicy { get; set; }
			public bool ShowErrorWhenValuePresent { get; set; }
			public IList<Func<IAsyncValueViewModel, IObservable<Unit>>> RefreshTriggerFactories { get; private set; }
			public ICollection<IInitializationGate> InitGates { get; private set; }

			public Action<TResult> OnRemoveValue { get; set; }
			/// <summary>
			/// Adapts between the typed and untyped callback. The getter casts the object back to
			/// TResult, and the setter wraps the untyped action.
			/// </summary>
			Action<object> IAsyncValueViewModelBuilder.OnRemoveValue
			{
				get { return OnRemoveValue.SelectOrDefault(generic => new Action<object>(obj => generic((TResult)obj))); }
				set { OnRemoveValue = result => value(result); }
			}

			public string Name { get; set; }
			public ViewModelBase Owner { get; set; }

			/// <summary>
			/// All init gates are merged into one composite gate. The refresh triggers are wired
			/// after the model exists because each trigger factory receives that model.
			/// </summary>
			public IAsyncValueViewModel<TResult> ToSource()
			{
				if (ToResult == null)
					throw new InvalidOperationException("ToResult is not set on builder");

				var avvm = new AsyncValueViewModel<TSource, TResult>(Name, AsyncValueFactory, Dependency, EmptyPredicate, Schedulers,
				                                                     StartingDataSelector, StartingDataIsFinal, AutoFetchDelay,
				                                                     ToResult, CompositeInitializationGate.Build(InitGates.ToArray()), StartFromCache,
				                                                     ShowErrorWhenValuePresent, CacheOnlyMaxAge, AutoRefreshDelay, RefreshCachePolicy, OnRemoveValue);

				if (RefreshTriggerFactories.Any())
				{
					// Each factory is called once, and the merged triggers are scheduled on the
					// thread pool. This needs Schedulers and Owner to be set whenever factories
					// exist.
					var refreshTriggerSource = RefreshTriggerFactories.Select(factory => factory(avvm)).Merge(Schedulers.ThreadPool);
					// Follows the owner's View. While the view is loaded, triggers pass straight
					// through. Triggers that arrive while it is unloaded are buffered until the
					// next Loaded, and a non-empty buffer emits one unit. For example, three
					// triggers during unload cause a single refresh on reload.
					avvm.RefreshTrigger = Owner
						.ObservePropertyWithInitialValue("View")
						.Where(_ => Owner.View != null)
						.SelectMany(view => Observable.Merge(refreshTriggerSource.Buffer(Owner.View.Unloaded, _ => Owner.View.Loaded)
						                                                	.Where(b => b.Count != 0)
						                                                	.SelectUnit(),
						                                     Owner.View.Loaded.SelectMany(loaded => refreshTriggerSource.TakeUntil(Owner.View.Unloaded)).SelectUnit()));
				}

				return avvm;
			}
		}
	}

	/// <summary>
	/// Pairs each inner value with one value from a second async source and maps the pair through
	/// toResult. State is reinterpreted with an optional empty predicate.
	/// </summary>
	[DebuggerDisplay("AVVM Decorator '{Name}'")]
	public class AsyncValueViewModelSourceDecorator<TSource1, TSource2, TResult> : IAsyncValueViewModel<TResult>
	{
		private readonly string _name;
		private readonly IAsyncValueViewModel<TSource1> _innerAvvm;
		private readonly Func<IAsyncValue<TSource2>> _source;
		private readonly Func<TSource1, TSource2, TResult> _toResult;
		private readonly Func<TResult, bool> _emptyPredicate;
		private readonly ISubject<AsyncValueDataState> _state;

		/// <summary>
		/// Last combined value, which TranslateState uses to judge emptiness.
		/// </summary>
		private ValueContext _lastValue;
		/// <summary>
		/// Latest inner state, recorded by the constructor's subscription so it can be
		/// re-translated once a new value arrives.
		/// </summary>
		private AsyncValueDataState _lastInnerState;

		public AsyncValueViewModelSourceDecorator(
			string name,
			IAsyncValueViewModel<TSource1> innerAvvm,
			Func<IAsyncValue<TSource2>> source,
			Func<TSource1, TSource2, TResult> toResult,
			Func<TResult, bool> emptyPredicate = null)
		{
			if (innerAvvm == null) throw new ArgumentNullException("innerAvvm");
			if (source == null) throw new ArgumentNullException("source");
			if (toResult == null) throw new ArgumentNullException("toResult");

			_name = name;
			_innerAvvm = innerAvvm;
			_source = source;
			_toResult = toResult;
			_emptyPredicate = emptyPredicate;

			_state = new Subject<AsyncValueDataState>();
			_innerAvvm.State
				.Do(state => _lastInnerState = state)
				.Select(TranslateState)
				.Subscribe(_state);
		}

		public string Name { get { return _name; } }
		public bool IsDisposed { get { return _innerAvvm.IsDisposed; } }
		public void Clear()
		{
			_innerAvvm.Clear();
		}

		/// <summary>
		/// Each inner state is translated when it arrives, so the result depends on the _lastValue
		/// held at that moment.
		/// </summary>
		public IObservable<AsyncValueDataState> State { get { return _innerAvvm.State.Select(TranslateState); } }
		public ICommand Fetch { get { return _innerAvvm.Fetch; } }

		/// <summary>
		/// Each subscriber gets its own pipeline. Every time the inner state changes to a waiting
		/// state, _source() is called to create a fresh source. Its first value is zipped with the
		/// next inner value, and only that first pair is kept, with the inner value's cache policy.
		/// The cast to TSource1 throws if the inner value has another type.
		/// </summary>
		public IObservable<ValueContext> Value
		{
			get
			{
				return _innerAvvm.State
					.DistinctUntilChanged()
					.Where(state => state.IsWaiting())
					.SelectMany(_ => _innerAvvm.Value.Zip(_source(), (l, r) => new ValueContext(_toResult((TSource1)l.Value, r), l.CachePolicy)).Take(1))
					.Do(x =>
						{
							_lastValue = x;
							// Re-emits the last inner state now that a new value exists, so an
							// Empty or ValuePresent result reflects it.
							_state.OnNext(TranslateState(_lastInnerState));
						});
			}
		}

		public IObservable<Exception> Error { get { return _innerAvvm.Error; } }

		public void ViewInitialized()
		{
			_innerAvvm.ViewInitialized();
		}

		private AsyncValueDataState TranslateState(AsyncValueDataState state)
		{
			// With an empty predicate, a ValuePresent state is judged against the last combined
			// value; until Value has produced one, the inner state passes through.
			if (_emptyPredicate != null && state == AsyncValueDataState.ValuePresent && _lastValue != null)
			{
				// For example, with predicate r => r == null and a last combined value of null,
				// ValuePresent becomes Empty.
				return _emptyPredicate((TResult)_lastValue.Value) ? AsyncValueDataState.Empty : AsyncValueDataState.ValuePresent;
			}
			return state;
		}

		public void Dispose()
		{
			_innerAvvm.Dispose();
		}
	}

	/// <summary>
	/// Combines an inner command with the latest value of a model. Both the optional predicate and
	/// the inner command must allow execution. The optional action runs before the inner command.
	/// </summary>
	public class AsynValueViewModelCommandDecorator<TParam, TResult> : ICommand, IDisposable
	{
		private readonly ICommand innerComand;
		private readonly Func<TParam, TResult, bool> canExecute;
		private readonly Action<TParam, TResult> execute;
		/// <summary>
		/// Holds default(TResult) until the model emits its first value.
		/// </summary>
		private TResult lastValue;

		private CompositeDisposable disposables = new CompositeDisposable();

		public AsynValueViewModelCommandDecorator(ICommand innerComand, IAsyncValueViewModel<TResult> avvm, Func<TParam, TResult, bool> canExecute, Action<TParam, TResult> execute)
		{
			if (innerComand == null) throw new ArgumentNullException("innerComand");
			if (avvm == null) throw new ArgumentNullException("avvm");

			this.innerComand = innerComand;
			this.canExecute = canExecute;
			this.execute = execute;

			// Forwards the inner command's CanExecuteChanged with this decorator as the sender.
			innerComand.ObserveCanExecute()
				.Subscribe(args => this.CanExecuteChanged.Raise(this, new EventArgs()))
				.DisposeWith(disposables);

			avvm.Value
				.Subscribe(value => lastValue = (TResult)value.Value)
				.DisposeWith(disposables);
		}

		public bool CanExecute(object parameter)
		{
			var executeCan = true;
			// A parameter that is not a TParam makes the cast throw. Execute does not call
			// CanExecute itself.
			if (canExecute != null) executeCan = canExecute((TParam)parameter, lastValue);
			return executeCan && innerComand.CanExecute(parameter);
		}

		public void Execute(object parameter)
		{
			if (execute != null) execute((TParam)parameter, lastValue);
			innerComand.Execute(parameter);
		}

		public event EventHandler CanExecuteChanged;

		/// <summary>
		/// Disposes both subscriptions, then drops the reference. The finalizer calls this too, so
		/// the subscriptions are released even without an explicit Dispose.
		/// </summary>
		public void Dispose()
		{
			disposables.Maybe(d => d.Dispose());
			disposables = null;
		}
		~AsynValueViewModelCommandDecorator()
		{
			Dispose();
		}
	}

    /// <summary>
    /// Pairs a value with the cache policy it came from. Both are set only by the constructor.
    /// </summary>
    public class ValueContext
    {
        public ValueContext(object value, CachePolicy cachePolicy)
        {
            Value = value;
            CachePolicy = cachePolicy;
        }

        public object Value { get; private set; }
        public CachePolicy CachePolicy { get; private set; }
    }

	/// <summary>
	/// These checks rely on the order of the enum's members. States below WaitingBeforePresent are
	/// new. States from WaitingBeforePresent up to Empty, not including it, are waiting. Empty and
	/// above are completed. IsInitialized is the exact opposite of IsNew.
	/// </summary>
	public static class AsyncValueDataStateExtensions
	{
		public static bool IsWaiting(this AsyncValueDataState state)
		{
			return state >= AsyncValueDataState.WaitingBeforePresent && state < AsyncValueDataState.Empty;
		}

		public static bool IsCompleted(this AsyncValueDataState state)
		{
			return state >= AsyncValueDataState.Empty;
		}

		public static bool IsNew(this AsyncValueDataState state)
		{
			return state < AsyncValueDataState.WaitingBeforePresent;
		}

		public static bool IsInitialized(this AsyncValueDataState state)
		{
			return state >= AsyncValueDataState.WaitingBeforePresent;
		}
	}
	
}
