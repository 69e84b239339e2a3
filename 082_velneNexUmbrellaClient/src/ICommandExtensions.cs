/*
 * Turns a command's CanExecuteChanged event into an observable that emits one Unit per raise,
 * attaching the handler on subscribe and detaching it on dispose.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;

namespace velneNex.Umbrella.Client
{
	public static class ICommandExtensions
	{
		public static IObservable<Unit> ObserveCanExecute(this ICommand command)
		{
			return Observable.FromEventPattern(h => command.CanExecuteChanged += h, h => command.CanExecuteChanged -= h).Select(_ => new Unit());
		}
	}
}
