/*
 * Synchronous counterpart of the asynchronous builder, with no source step: ExecuteMethod receives
 * the parameter directly. Build returns a plain command.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Windows.Input;

namespace velneNex.Umbrella.Client.Commands
{
	public interface ICommandBuilder2<TParam>
	{
		Action<TParam> ExecuteMethod { get; set; }
		Action<Exception> ErrorMethod { get; set; }
		IList<ICommand> Dependencies { get; set; }
		IObservable<bool> CanExecuteProperty { get; set; }
		IObservable<Unit> RaiseCanExecute { get; set; }
		Func<TParam, bool> CanExecutePredicate { get; set; }
		/// <summary>
		/// Decorators here wrap plain commands, not ones exposing an execution flag.
		/// </summary>
		IList<Func<ICommand, ICommand>> Decorators { get; set; }
		ICommand Build();
	}
}
