/*
 * Commands are assembled with fluent extension methods that set a builder's can-execute strategy,
 * action, error handler, dependent commands and decorators. Build then chooses a ReactiveCommand
 * constructor based on which can-execute fields are non-null, and wraps the result in the
 * decorators. CommandProvider2 keeps commands in a synchronized dictionary keyed by name and
 * creates an entry through a factory delegate under the dictionary's write lock. Async commands
 * are also pushed to NewRegisteredCommands, and Dispose completes that stream and disposes every
 * cached command that implements IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using velneNex.Umbrella.Collections;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Client.Commands
{
	public class CommandBuilder2<TParam> : ICommandBuilder2<TParam>
	{
		/// <summary>
		/// ErrorMethod is left null here, so Build throws unless Error is called or the provider
		/// seeds it from DefaultErrorHandler.
		/// </summary>
		public CommandBuilder2(ISchedulers schedulers)
		{
			this.Schedulers = schedulers;

			this.ExecuteMethod = Actions<TParam>.Null;
			this.CanExecuteProperty = null;
			this.RaiseCanExecute = null;
			// This always-true default makes Build take the predicate branch. A CanExecuteProperty
			// alone is therefore ignored until the CanExecute(IObservable<bool>) extension clears
			// the predicate.
			this.CanExecutePredicate = param => true;
			this.Dependencies = new List<ICommand>();
			this.Decorators = new List<Func<ICommand, ICommand>>();
		}

		public IObservable<bool> CanExecuteProperty { get; set; }


		public IObservable<Unit> RaiseCanExecute { get; set; }
		public Func<TParam, bool> CanExecutePredicate { get; set; }

		public Action<Exception> ErrorMethod { get; set; }
		public IList<ICommand> Dependencies { get; set; }
		public IList<Func<ICommand, ICommand>> Decorators { get; set; }
		public ISchedulers Schedulers { get; set; }


		public Action<TParam> ExecuteMethod { get; set; }
	

		/// <summary>
		/// Strategy precedence is: predicate plus RaiseCanExecute, then predicate alone, then
		/// CanExecuteProperty. If all three are null, Build throws InvalidOperationException.
		/// </summary>
		public ICommand Build()
		{
			// The parameter name reported in the exception is "OnError", not the property name.
			if (this.ErrorMethod == null)
				throw new ArgumentNullException("OnError", "You cannot create command without error handler. For convenience compatibility, you can define CommandProvider2.DefaultErrorHandler.");
			if (this.Dependencies == null)
				throw new ArgumentNullException("Dependencies");
			if (this.Decorators == null)
				throw new ArgumentNullException("Decorators");

			ICommand command = null;
			if (this.CanExecutePredicate != null)
			{
				if (this.RaiseCanExecute != null)
				{
					// Dependencies is copied to an array, so later changes to the list don't reach
					// the built command.
					command = new ReactiveCommand<TParam>(this.Schedulers, this.RaiseCanExecute, this.CanExecutePredicate, this.ExecuteMethod, this.ErrorMethod, this.Dependencies.ToArray());
				}
				else
				{
					command = new ReactiveCommand<TParam>(this.Schedulers, this.CanExecutePredicate, this.ExecuteMethod, this.ErrorMethod, this.Dependencies.ToArray());
				}
			}
			else if (this.CanExecuteProperty != null)
			{
				command = new ReactiveCommand<TParam>(this.Schedulers, this.CanExecuteProperty, this.ExecuteMethod, this.ErrorMethod, this.Dependencies.ToArray());
			}
			else
				throw new InvalidOperationException("Default CanExecute predicate was removed, but not replaced by another CanExecute methodology (CanExecuteProperty).");

			// Decorators apply in list order: with [a, b] the result is b(a(command)), so the
			// decorator added last is the outermost wrapper.
			return this.Decorators.Aggregate(command, (c, decorator) => decorator(c));
		}
	}

	/// <summary>
	/// Works like CommandBuilder2, but Source maps the parameter to an IAsyncValue&lt;TResult&gt;,
	/// and ExecuteMethod receives the result. Source and ExecuteMethod have no defaults and stay
	/// null unless set.
	/// </summary>
	public class AsyncCommandBuilder2<TParam, TResult> : IAsyncCommandBuilder2<TParam, TResult>
	{
		#region Properties

		public IObservable<bool> CanExecuteProperty { get; set; }
		public IObservable<Unit> RaiseCanExecute { get; set; }
		public Func<TParam, bool> CanExecutePredicate { get; set; }

		public Action<Exception> ErrorMethod { get; set; }

		public IList<ICommand> Dependencies { get; set; }
		public ISchedulers Schedulers { get; set; }

		public Func<TParam, IAsyncValue<TResult>> Source { get; set; }
		public Action<TResult> ExecuteMethod { get; set; }

		public IList<Func<IAsyncCommand2, IAsyncCommand2>> Decorators { get; set; }
		#endregion

		public AsyncCommandBuilder2(ISchedulers schedulers)
		{
			this.Schedulers = schedulers;

			this.CanExecuteProperty = null;
			this.RaiseCanExecute = null;
			this.CanExecutePredicate = param => true;
			this.Dependencies = new List<ICommand>();
			this.Decorators = new List<Func<IAsyncCommand2, IAsyncCommand2>>();
		}

		/// <summary>
		/// Branch order and exceptions match CommandBuilder2.Build, with decorators typed over
		/// IAsyncCommand2.
		/// </summary>
		public IAsyncCommand2 Build()
		{
			if (this.ErrorMethod == null)
				throw new ArgumentNullException("OnError", "You cannot create command without error handler. For convenience compatibility, you can define CommandProvider2.DefaultErrorHandler.");
			if (this.Dependencies == null)
				throw new ArgumentNullException("Dependencies");
			if (this.Decorators == null)
				throw new ArgumentNullException("Decorators");

			IAsyncCommand2 command = null;
			if (this.CanExecutePredicate != null)
			{
				if (this.RaiseCanExecute != null)
				{
					command = new ReactiveCommand<TParam, TResult>(this.Schedulers, this.RaiseCanExecute, this.CanExecutePredicate, this.Source, this.ExecuteMethod, this.ErrorMethod, this.Dependencies.ToArray());
				}
				else
				{
					command = new ReactiveCommand<TParam, TResult>(this.Schedulers, this.CanExecutePredicate, this.Source, this.ExecuteMethod, this.ErrorMethod, this.Dependencies.ToArray());
				}
			}
			else if (this.CanExecuteProperty != null)
			{
				command = new ReactiveCommand<TParam, TResult>(this.Schedulers, this.CanExecuteProperty, this.Source, this.ExecuteMethod, this.ErrorMethod, this.Dependencies.ToArray());
			}
			else
				throw new InvalidOperationException("Default CanExecute predicate was removed, but not replaced by another CanExecute methodology (CanExecuteProperty).");

			return this.Decorators.Aggregate(command, (c, decorator) => decorator(c));
		}
	}

	/// <summary>
	/// Each CanExecute overload sets one strategy and nulls the fields of the other strategies, so
	/// Build's precedence picks exactly the strategy chosen last.
	/// </summary>
	public static class CommandBuilder2Extensions
	{
		public static ICommandBuilder2<TParam> CanExecute<TParam>(this ICommandBuilder2<TParam> builder, IObservable<bool> canExecute)
		{
			// The predicate must be cleared because Build checks it before CanExecuteProperty.
			// Otherwise the default always-true predicate would hide the observable.
			builder.CanExecutePredicate = null;
			builder.RaiseCanExecute = null;
			builder.CanExecuteProperty = canExecute;
			return builder;
		}

		public static ICommandBuilder2<TParam> CanExecute<TParam>(this ICommandBuilder2<TParam> builder, IObservable<Unit> raiseCondition, Func<TParam, bool> canExecute)
		{
			builder.RaiseCanExecute = raiseCondition;
			builder.CanExecutePredicate = canExecute;
			builder.CanExecuteProperty = null;
			return builder;
		}

		public static ICommandBuilder2<TParam> CanExecute<TParam>(this ICommandBuilder2<TParam> builder, Func<TParam, bool> canExecute)
		{
			builder.CanExecutePredicate = canExecute;
			builder.RaiseCanExecute = null;
			builder.CanExecuteProperty = null;
			return builder;
		}

		public static ICommandBuilder2<TParam> Execute<TParam>(this ICommandBuilder2<TParam> builder, Action<TParam> action)
		{
			builder.ExecuteMethod = action;
			return builder;
		}

		public static ICommandBuilder2<TParam> Error<TParam>(this ICommandBuilder2<TParam> builder, Action<Exception> onError)
		{
			builder.ErrorMethod = onError;
			return builder;
		}

		/// <summary>
		/// Despite its name, this overload appends to Dependencies and doesn't replace the action;
		/// repeated calls accumulate commands.
		/// </summary>
		public static ICommandBuilder2<TParam> Execute<TParam>(this ICommandBuilder2<TParam> builder, params ICommand[] commands)
		{
			builder.Dependencies.AddRange(commands);
			return builder;
		}

		/// <summary>
		/// Call order is wrapping order: Decorator(a).Decorator(b) makes b the outermost wrapper.
		/// </summary>
		public static ICommandBuilder2<TParam> Decorator<TParam>(this ICommandBuilder2<TParam> builder, params Func<ICommand, ICommand>[] decorators)
		{
			builder.Decorators.AddRange(decorators);
			return builder;
		}
	}

	public static class AsyncCommandBuilderExtensions2
	{
		public static IAsyncCommandBuilder2<TParam, TResult> CanExecute<TParam, TResult>(this IAsyncCommandBuilder2<TParam, TResult> builder, IObservable<bool> canExecute)
		{
			builder.CanExecuteProperty = canExecute;
			builder.RaiseCanExecute = null;
			builder.CanExecutePredicate = null;
			return builder;
		}

		public static IAsyncCommandBuilder2<TParam, TResult> CanExecute<TParam, TResult>(this IAsyncCommandBuilder2<TParam, TResult> builder, IObservable<Unit> raiseCanExecute, Func<TParam, bool> canExecute)
		{
			builder.RaiseCanExecute = raiseCanExecute;
			builder.CanExecutePredicate = canExecute;
			builder.CanExecuteProperty = null;
			return builder;
		}

		public static IAsyncCommandBuilder2<TParam, TResult> CanExecute<TParam, TResult>(this IAsyncCommandBuilder2<TParam, TResult> builder, Func<TParam, bool> canExecute)
		{
			builder.CanExecutePredicate = canExecute;
			builder.RaiseCanExecute = null;
			builder.CanExecuteProperty = null;
			return builder;
		}

		/// <summary>
		/// The action receives the TResult produced by the Source set through Execute.
		/// </summary>
		public static IAsyncCommandBuilder2<TParam, TResult> Callback<TParam, TResult>(this IAsyncCommandBuilder2<TParam, TResult> builder, Action<TResult> action)
		{
			builder.ExecuteMethod = action;
			return builder;
		}

		public static IAsyncCommandBuilder2<TParam, TResult> Error<TParam, TResult>(this IAsyncCommandBuilder2<TParam, TResult> builder, Action<Exception> onError)
		{
			builder.ErrorMethod = onError;
			return builder;
		}

		/// <summary>
		/// This Callback overload appends dependent commands instead of setting the result action.
		/// </summary>
		public static IAsyncCommandBuilder2<TParam, TResult> Callback<TParam, TResult>(this IAsyncCommandBuilder2<TParam, TResult> builder, params ICommand[] dependency)
		{
			builder.Dependencies.AddRange(dependency);
			return builder;
		}

		public static IAsyncCommandBuilder2<TParam, TResult> Decorator<TParam, TResult>(this IAsyncCommandBuilder2<TParam, TResult> builder, params Func<IAsyncCommand2, IAsyncCommand2>[] decorators)
		{
			builder.Decorators.AddRange(decorators);
			return builder;
		}

		/// <summary>
		/// Execute on the async builder sets Source, not ExecuteMethod; the result handler comes
		/// from Callback.
		/// </summary>
		public static IAsyncCommandBuilder2<TParam, TResult> Execute<TParam, TResult>(this IAsyncCommandBuilder2<TParam, TResult> builder, Func<TParam, IAsyncValue<TResult>> source)
		{
			builder.Source = source;
			return builder;
		}
	}

	public class CommandProvider2 : IDisposable
	{

		/// <summary>
		/// The builder-based Get and GetAsync overloads seed ErrorMethod with this value. If it is
		/// null and the factory never calls Error, Build throws ArgumentNullException.
		/// </summary>
		[Obsolete("You should always define OnError")]
		public static Action<Exception> DefaultErrorHandler;

		/// <summary>
		/// Cache of built commands keyed by command name; a name maps to the instance created on
		/// its first Get.
		/// </summary>
		readonly SynchronizedDictionary<string, ICommand> _commands = new SynchronizedDictionary<string, ICommand>();
		readonly Action<string> _onCreation;
		/// <summary>
		/// Receives async commands on every GetAsync call, including cache hits.
		/// </summary>
		readonly Subject<IAsyncCommand2> _registeredCommands = new Subject<IAsyncCommand2>();

		static CommandProvider2()
		{
			AllowUIThreadCreation = true;
		}

		public static bool AllowUIThreadCreation
		{
			get;
			set;
		}


		#region Constructor

		/// <summary>
		/// onCreation is optional and receives the command name on every Get or GetAsync, whether
		/// or not the command already exists.
		/// </summary>
		public CommandProvider2(ISchedulers schedulers, Action<string> onCreation = null)
		{
			this.Schedulers = schedulers;
			this._onCreation = onCreation;
		}

		public velneNex.Umbrella.Concurrency.ISchedulers Schedulers { get; private set; }

		public IObservable<IAsyncCommand2> NewRegisteredCommands
		{
			get
			{
				return _registeredCommands;
			}
		}

		#endregion

		#region ICommand

		/// <summary>
		/// Observable.Empty&lt;bool&gt;() is the can-execute source. Execute and the error handler
		/// are no-ops, and the given commands become dependencies.
		/// </summary>
		public ICommand Get(string commandName, params ICommand[] commands)
		{
			return this.RegisterCommand(commandName, () => new ReactiveCommand<object>(this.Schedulers, Observable.Empty<bool>(), Actions<object>.Null, Actions<Exception>.Null, commands));
		}

		[Obsolete("You should always define OnError")]
		public ICommand Get(string commandName, Action action)
		{
			return this.RegisterCommand(commandName, () => new ReactiveCommand<object>(this.Schedulers, Observable.Empty<bool>(), param => action(), DefaultErrorHandler));
		}

		public ICommand Get(string commandName, Action action, Action<Exception> onError)
		{
			return this.RegisterCommand(commandName, () => new ReactiveCommand<object>(this.Schedulers, Observable.Empty<bool>(), param => action(), onError));
		}

		/// <summary>
		/// A new builder is made on every call, but the factory only runs inside the creation
		/// delegate, which is invoked only when a new entry is stored.
		/// </summary>
		public ICommand Get(string commandName, Func<ICommandBuilder2<object>, ICommandBuilder2<object>> factory)
		{
			var builder = new CommandBuilder2<object>(Schedulers) { ErrorMethod = DefaultErrorHandler };
			return RegisterCommand(commandName, () => factory(builder).Build());
		}

		[Obsolete("You should always define OnError")]
		public ICommand Get<TParam>(string commandName, Action<TParam> action)
		{
			return this.RegisterCommand(commandName, () => new ReactiveCommand<TParam>(this.Schedulers, Observable.Empty<bool>(), action, DefaultErrorHandler));
		}

		public ICommand Get<TParam>(string commandName, Action<TParam> action, Action<Exception> onError)
		{
			return this.RegisterCommand(commandName, () => new ReactiveCommand<TParam>(this.Schedulers, Observable.Empty<bool>(), action, onError));
		}

		public ICommand Get<TParam>(string commandName, Func<ICommandBuilder2<TParam>, ICommandBuilder2<TParam>> factory)
		{
			var builder = new CommandBuilder2<TParam>(this.Schedulers) { ErrorMethod = DefaultErrorHandler };
			return this.RegisterCommand(commandName, () => factory(builder).Build());
		}

		#endregion

		#region Async Command

		public IAsyncCommand2 GetAsync<TParam, TResult>(string commandName, Func<IAsyncCommandBuilder2<TParam, TResult>, IAsyncCommandBuilder2<TParam, TResult>> factory)
		{
			var builder = new AsyncCommandBuilder2<TParam, TResult>(this.Schedulers) { ErrorMethod = DefaultErrorHandler };
			return RegisterAsyncCommand(commandName, () => factory(builder).Build());
		}

		public IAsyncCommand2 GetAsync<TResult>(string commandName, Func<IAsyncCommandBuilder2<object, TResult>, IAsyncCommandBuilder2<object, TResult>> factory)
		{
			var builder = new AsyncCommandBuilder2<object, TResult>(this.Schedulers) { ErrorMethod = DefaultErrorHandler };
			return RegisterAsyncCommand(commandName, () => factory(builder).Build());
		}

		/// <summary>
		/// OnNext follows the lookup unconditionally. Repeated GetAsync calls with one name
		/// therefore publish the same instance each time.
		/// </summary>
		private IAsyncCommand2 RegisterAsyncCommand(string commandName, Func<IAsyncCommand2> builder)
		{
			var command = RegisterCommand(commandName, builder);
			this._registeredCommands.OnNext(command);
			return command;
		}
		#endregion

		#region Generate Command Helper

		/// <summary>
		/// _onCreation fires before the lookup, so it runs for cached names too. The creation
		/// delegate stores the built command under propertyName and assigns it to the local
		/// variable returned below.
		/// </summary>
		private T RegisterCommand<T>(string propertyName, Func<T> builder) where T : ICommand
		{
			ICommand command = null;
			if (_onCreation != null)
				_onCreation(propertyName);

			// The lookup and the creation delegate are passed together to the dictionary's write
			// lock.
			_commands.Lock.Write(c => c.TryGetValue(propertyName, out command), c => command = c[propertyName] = (ICommand)builder());
			// If a name was first registered with a command that isn't a T, this cast throws
			// InvalidCastException.
			return (T)command;
		}

		/// <summary>
		/// Calls compile away outside DEBUG builds, and the check runs only when a debugger is
		/// attached. It throws when the filtered stack-frame sequence is empty.
		/// </summary>
		[Conditional("DEBUG")]
		void IsValidProperty(string propertyName)
		{
			if (Debugger.IsAttached)
			{
				var calledByCommandProvider2GetCommand = new StackTrace()
					.GetFrames()
					.Select(frame => new { frame, method = frame.GetMethod() as System.Reflection.MethodInfo })
					.Where(c => c.method != null && "get_" + propertyName != c.method.Name).Select(c => c.frame);

				if (calledByCommandProvider2GetCommand.None())
					throw new InvalidOperationException(propertyName + " is not a valid command name for this context");
			}
		}
		#endregion

		#region IDisposable

		/// <summary>
		/// The stream is completed first so subscribers receive OnCompleted before any command is
		/// disposed. Disposal runs under the dictionary's read lock.
		/// </summary>
		public void Dispose()
		{
			this._registeredCommands.OnCompleted();
			this._commands.Lock.Read(c => c.Select(x => x.Value).OfType<IDisposable>().ForEach(command =>
			{
				command.Dispose();
			}));
		}

		#endregion

	}
}
