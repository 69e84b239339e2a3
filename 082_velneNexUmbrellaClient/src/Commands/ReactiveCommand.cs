/*
 * Wraps a synchronous action as a command: Execute runs the action and then every dependent
 * command with the same parameter on the calling thread, and reports any exception to the error
 * callback instead of throwing. CanExecute combines a predicate, the busy flag and each
 * dependency's CanExecute. Changes are announced on the dispatcher when a dependency changes, when
 * an optional bool or unit observable fires, and around each execution.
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
	public class ReactiveCommand<TParam> : IAsyncCommand2, IDisposable
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(ReactiveCommand<TParam>));

		private readonly ISchedulers _schedulers;
		private readonly Action<TParam> _action;
		private readonly Action<Exception> _onError;
		private readonly ICommand[] _dependencies;

		/// <summary>
		/// Replaced by the bool constructor on each new value, and set to always-false when any
		/// enablement source errors.
		/// </summary>
		private Func<TParam, bool> _canExecute;
		private bool _isExecuting;
		private CompositeDisposable _disposables = new CompositeDisposable();

		public event EventHandler CanExecuteChanged;

		public ReactiveCommand(ISchedulers schedulers, Func<TParam, bool> canExecute, Action<TParam> action, Action<Exception> onError, params ICommand[] dependencies)
		{
			if (canExecute == null)
			{
				throw new ArgumentNullException("canExecute");
			}

			if (action == null)
			{
				throw new ArgumentNullException("action");
			}

			if (onError == null)
			{
				throw new ArgumentNullException("onError");
			}

			_schedulers = schedulers;
			_canExecute = canExecute;
			_action = action;
			_onError = onError;
			_dependencies = dependencies;

			// Merges the dependencies' enablement streams, so a change in any of them re-raises
			// this command's event.
			Observable
				.Merge(dependencies.Select(command => command.ObserveCanExecute()))
				.Subscribe(_ => RaiseCanExecuteChanged(),
				ex =>
				{
					_canExecute = param => false;
					RaiseCanExecuteChanged();
					Log.Error("Can execute subscription failed (dependencies).", ex);
				})
				.DisposeWith(_disposables);
		}

		public ReactiveCommand(ISchedulers schedulers, IObservable<bool> canExecute, Action<TParam> action, Action<Exception> onError, params ICommand[] dependencies)
			: this(schedulers, param => true, action, onError, dependencies)
		{
			canExecute
				.DistinctUntilChanged()
				.Do(value => _canExecute = param => value)
				.Subscribe(_ => RaiseCanExecuteChanged(), 
				ex =>
				{
					_canExecute = param => false;
					RaiseCanExecuteChanged();
					Log.Error("Can execute subscription failed (bool).", ex);
				})
				.DisposeWith(_disposables);
		}
		
		public ReactiveCommand(ISchedulers schedulers, IObservable<Unit> canExecuteChanged, Func<TParam, bool> canExecute, Action<TParam> action, Action<Exception> onError, params ICommand[] dependencies)
			: this(schedulers, canExecute, action, onError, dependencies)
		{
			// Unit values only trigger re-evaluation; the predicate stays the one passed in unless
			// the stream errors.
			canExecuteChanged
				.Subscribe(_ => RaiseCanExecuteChanged(),
				ex =>
				{
					_canExecute = param => false;
					RaiseCanExecuteChanged();
					Log.Error("Can execute subscription failed (unit).", ex);
				})
				.DisposeWith(_disposables);
		}

		public bool CanExecute(object parameter)
		{
			try
			{
				if (parameter == null || parameter is TParam)
				{
					// Dependencies are asked with this command's own parameter, which matches what
					// Execute passes them. A null parameter with a value-type TParam throws on the
					// cast and yields false.
					return _canExecute((TParam)parameter) && !IsExecuting && _dependencies.All(command => command.CanExecute(parameter));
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
			try
			{
				// The whole body runs synchronously between this line and the finally, so only the
				// action, the dependencies or PropertyChanged handlers can observe IsExecuting as
				// true.
				IsExecuting = true;

				if (parameter == null || parameter is TParam)
				{
					_action((TParam)parameter);
					// Dependencies run only if the action returned normally, and an exception from
					// any of them goes to _onError through the catch below.
					_dependencies.ForEach(command => command.Execute(parameter));
				}
				else
				{
					// A wrong-typed parameter is reported rather than thrown, and neither the
					// action nor the dependencies run.
					_onError(new InvalidCastException("Cannot cast command parameter to {0}".InvariantCultureFormat(typeof(TParam))));
				}
			}
			catch (Exception ex)
			{
				// An exception thrown by _onError itself is not caught here, but the finally still
				// clears IsExecuting.
				_onError(ex);
			}
			finally
			{
				IsExecuting = false;
			}
		}

		private void RaiseCanExecuteChanged()
		{
			// Requires to forward event, otherwise could trigger NotSupportedException in WPF.
			_schedulers.Dispatcher.Schedule(() => CanExecuteChanged.Raise(this, new EventArgs()));
		}

		public bool IsExecuting
		{
			get { return _isExecuting; }
			private set
			{
				_isExecuting = value;
				// CanExecuteChanged goes through the dispatcher, while PropertyChanged below is
				// raised synchronously on the executing thread.
				RaiseCanExecuteChanged();
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("IsExecuting"));
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void Dispose()
		{
			// Only the enablement subscriptions are released; Execute is synchronous, so there is
			// no running work to cancel.
			_disposables.SafeDispose();
			_disposables = null;
		}
	}
}
