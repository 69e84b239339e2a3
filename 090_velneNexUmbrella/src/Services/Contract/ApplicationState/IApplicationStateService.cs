/*
 * Exposes application activation and deactivation as streams carrying no data.
 */
using System;
using System.Reactive;

namespace velneNex.Umbrella.Services.Contract.ApplicationState
{
	public interface IApplicationStateService
	{
		IObservable<Unit> Activated { get; }
		IObservable<Unit> Deactivated { get; }
	}
}
