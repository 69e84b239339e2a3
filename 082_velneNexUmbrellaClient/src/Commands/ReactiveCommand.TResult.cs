/*
 * Wraps an asynchronous operation as a command: Execute asks the source getter for an async value,
 * subscribes to it on the thread pool, and passes the first value to the subscriber and then to
 * every dependent command. The current subscription and the busy flag are shared under one lock,
 * and IsExecuting stays true from Execute until the first value, completion or error. Enablement
 * combines the predicate, the busy flag and all dependencies. Changes are raised on the dispatcher
 * when a dependency changes or when an optional extra observable fires.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;

namespace velneNex.Umbrella.Client.Commands
{
	public class ReactiveCommand<TParam, TResult> : IAsyncCommand2, IDisposable
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(ReactiveCommand<TParam, TResult>));

		/// <summary>
		/// Called once per Execute, and its result replaces any subscription still running from an
		/// earlier call.
		/// </summary>
		private readonly Func<TParam, IAsyncValue<TResult>> _sourceGetter;
		private readonly ISchedulers _schedulers;
		private readonly ICommand[] _dependencies;
		private readonly Action<TResult> _subscriber;
		private readonly Action<Exception> _onError;
		/// <summary>
		/// Guards _currentSubscription and the IsExecuting transitions shared by Execute, the
		/// thread-pool callbacks and Dispose.
		/// </summary>
		private readonly object _gate = new object();
		private IDisposable _currentSubscription;
		/// <summary>
		/// Not readonly: the bool constructor swaps in a constant predicate for each new value, and
		/// every error handler replaces it with one that always returns false, which disables the
		/// command for good.
		/// </summary>
		private Func<TParam, bool> _canExecute;
		private bool _isExecuting;
		private CompositeDisposable _disposables = new CompositeDisposable();

		public event EventHandler CanExecuteChanged = (sender, e) => { };

		public ReactiveCommand(ISchedulers schedulers, Func<TParam, bool> canExecute, Func<TParam, IAsyncValue<TResult>> sourceGetter, Action<TResult> subscriber, Action<Exception> onError, params ICommand[] dependencies)
		{
			if (canExecute == null)
			{
				throw new ArgumentNullException("canExecute");
			}

			if (sourceGetter == null)
			{
				throw new ArgumentNullException("sourceGetter");
			}

			if (onError == null)
			{
				throw new ArgumentNullException("onError");
			}

			_canExecute = canExecute;
			_sourceGetter = sourceGetter;
			_dependencies = dependencies;
			_subscriber = subscriber;
			_onError = onError;
			_schedulers = schedulers;

			// CanExecute also asks each dependency, so a change in any dependency re-raises this
			// command's CanExecuteChanged.
			Observable
				.Merge(dependencies.Select(command => command.ObserveCanExecute()))
				.Subscribe(_ => RaiseCanExecuteChanged(),
				ex =>
				{
					_canExecute = param => false;
					RaiseCanExecuteChanged();
					Log.Error("Can execute subscription failed (async - dependencies).", ex);
				})
				.DisposeWith(_disposables);
		}

		public ReactiveCommand(ISchedulers scheduler, IObservable<Unit> raiseCanExecute, Func<TParam, bool> canExecute, Func<TParam, IAsyncValue<TResult>> sourceGetter, Action<TResult> subscriber, Action<Exception> onError, params ICommand[] dependencies)
			: this(scheduler, canExecute, sourceGetter, subscriber, onError, dependencies)
		{
			raiseCanExecute
				.Subscribe(_ => RaiseCanExecuteChanged(),
				ex =>
				{
					_canExecute = param => false;
					RaiseCanExecuteChanged();
					Log.Error("Can execute subscription failed (async - unit).", ex);
				})
				.DisposeWith(_disposables);
		}

		public ReactiveCommand(ISchedulers scheduler, IObservable<bool> canExecute, Func<TParam, IAsyncValue<TResult>> sourceGetter, Action<TResult> subscriber, Action<Exception> onError, params ICommand[] dependencies)
			: this(scheduler, param => true, sourceGetter, subscriber, onError, dependencies)
		{
			// With DistinctUntilChanged, the sequence true, true, false raises only two changes,
			// and the latest value becomes the predicate whatever the parameter.
			canExecute
				.DistinctUntilChanged()
				.Do(value => _canExecute = param => value)
				.Subscribe(_ => RaiseCanExecuteChanged(),
				ex =>
				{
					_canExecute = param => false;
					RaiseCanExecuteChanged();
					Log.Error("Can execute subscription failed (async - bool).", ex);
				})
				.DisposeWith(_disposables);
		}

		public bool IsExecuting
		{
			get { return _isExecuting; }
			set
			{
				// Public setter: every assignment raises both PropertyChanged and
				// CanExecuteChanged, so bound controls re-query while busy.
				_isExecuting = value;
				RaiseIsExecutingChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void RaiseCanExecuteChanged()
		{
			// Requires to forward event, otherwise could trigger NotSupportedException in WPF.
			_schedulers.Dispatcher.Schedule(() => CanExecuteChanged.Raise(this, new EventArgs()));
		}

		private void RaiseIsExecutingChanged()
		{
			if (PropertyChanged != null)
			{
				var args = new PropertyChangedEventArgs("IsExecuting");

				_schedulers.Dispatcher.Schedule(() => PropertyChanged(this, args));
			}

			// Requires to forward event, otherwise could trigger NotSupportedException in WPF.
			RaiseCanExecuteChanged();
		}

		public bool CanExecute(object parameter)
		{
			try
			{
				// A null parameter with a value-type TParam makes the cast throw
				// NullReferenceException, which the catch turns into false.
				if (parameter == null || parameter is TParam)
				{
					// Dependencies are checked with default(TResult) because they are later
					// executed with a TResult value, not with this command's parameter.
					return _canExecute((TParam)parameter) && !IsExecuting && _dependencies.All(command => command.CanExecute(default(TResult)));
				}
				else
				{
					Log.Warn("Try to evaluate can execute with an invalid type parameter.");
					return false;
				}
			}
			catch (Exception ex)
			{
				Log.Error("Fail to evaluate can execute", ex);
				return false;
			}
		}

		public void Execute(object parameter)
		{
			lock (_gate)
			{
				IsExecuting = true;

				// Starting again cancels the previous run, so only the latest call's value reaches
				// the subscriber.
				_currentSubscription.SafeDispose();

				IAsyncValue<TResult> result;

				try
				{
					if (parameter == null || parameter is TParam)
					{
						result = _sourceGetter((TParam)parameter);
					}
					else
					{
						// A wrong-typed parameter is not thrown here; it becomes a failing value,
						// so it reaches _onError through OnError, which also clears IsExecuting.
						result = Observable.Throw<TResult>(new InvalidCastException("Cannot cast command parameter to {0}".InvariantCultureFormat(typeof(TParam)))).AsAsyncValue();
					}
				}
				catch (Exception ex)
				{
					result = Observable.Throw<TResult>(ex).AsAsyncValue();
				}

				// Callbacks run on the thread pool, so _subscriber, the dependencies' Execute
				// calls and _onError are not on the dispatcher.
				_currentSubscription = result
					.ObserveOn(_schedulers.ThreadPool)
					.Subscribe(OnNext, OnError, OnCompleted);
			}
		}

		private void OnNext(TResult value)
		{
			try
			{
				if (_subscriber != null)
				{
					_subscriber(value);
				}

				// Dependencies run only after the subscriber succeeds; an exception from either
				// skips the reset below, because OnError performs it.
				_dependencies.ForEach(command => command.Execute(value));
			}
			catch (Exception ex)
			{
				OnError(ex);
				return;
			}

			lock (_gate)
			{
				// The subscription is dropped, not disposed. This makes the later OnCompleted a
				// no-op, and any further values still reach the subscriber.
				_currentSubscription = null;
				IsExecuting = false;
			}
		}

		private void OnCompleted()
		{
			lock (_gate)
			{
				// Non-null means no value or error arrived before completion, so the busy state is
				// cleared here instead.
				if (_currentSubscription != null)
				{
					_currentSubscription = null;
					IsExecuting = false;
				}
			}
		}

		private void OnError(Exception exp)
		{
			// _onError runs outside the lock and before the reset, so IsExecuting is still true
			// while it runs.
			_onError(exp);

			lock (_gate)
			{
				_currentSubscription = null;
				IsExecuting = false;
			}
		}

		public void Dispose()
		{
			lock (_gate)
			{
				// Cancels a pending run before the enablement subscriptions are torn down.
				_currentSubscription.SafeDispose();
				_currentSubscription = null;
				IsExecuting = false;
			}
			_disposables.SafeDispose();
			_disposables = null;
		}
	}
}
