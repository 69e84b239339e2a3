/*
 * Defines progress states, sources that report state and error streams, the settings that shape
 * error messages, and an aggregator that gathers many sources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace velneNex.Umbrella.Phone.Utilities.Status
{
	public enum ProgressState : byte
	{
		Idle,
		Busy,
		Locating,
		// Work under way that shows no busy indicator.
		PartialProgress,
		// The states under the names that the progress sources report.
		None = Idle,
		Complete = Idle,
		DisplayBusy = Busy,
		DisplayLocating = Locating
	}

	public interface IProgressSource
	{
		IObservable<ProgressState> StateChanged { get; }
		IObservable<Exception> Errors { get; }
	}

	public interface IStatusAggregatorBuilder
	{
		ICollection<Func<Exception, ErrorMessageText>> ErrorActions { get; }

		ICollection<Type> NoMessageBoxExceptions { get; }

		ErrorMessageText GenericMessage { get; set; }

		TimeSpan DefaultErrorDisplayWindow { get; set; }
	}

	/// <summary>
	/// Because an aggregator is itself an IProgressSource, it can be passed to another aggregator's
	/// AddProgressSource.
	/// </summary>
	public interface IStatusAggregator : IProgressSource, INotifyPropertyChanged
	{
		void AddProgressSource( IProgressSource source );

		void AddBehavior( Func<IStatusAggregatorBuilder, IStatusAggregatorBuilder> vmFactory );

		bool IsBusy { get; }
	}
}
