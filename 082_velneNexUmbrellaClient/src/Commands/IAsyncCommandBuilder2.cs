/*
 * Settable configuration for an asynchronous command: a source mapping the parameter to an async
 * value, plus result and error handlers and enabling conditions. Build produces the command from
 * this configuration.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Windows.Input;

namespace velneNex.Umbrella.Client.Commands
{
	public interface IAsyncCommandBuilder2<TParam, TResult>
	{
		Func<TParam, IAsyncValue<TResult>> Source { get; set; }
		Action<TResult> ExecuteMethod { get; set; }
		Action<Exception> ErrorMethod { get; set; }
		IList<ICommand> Dependencies { get; set; }
		IObservable<bool> CanExecuteProperty { get; set; }
		IObservable<Unit> RaiseCanExecute { get; set; }
		Func<TParam, bool> CanExecutePredicate { get; set; }
		/// <summary>
		/// Each decorator maps a command to a command, so several can wrap in sequence.
		/// </summary>
		IList<Func<IAsyncCommand2, IAsyncCommand2>> Decorators { get; set; }
		IAsyncCommand2 Build();
	}
}
