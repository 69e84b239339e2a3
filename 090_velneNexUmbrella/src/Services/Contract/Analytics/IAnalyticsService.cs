/*
 * Analytics back end that reports location fixes and logs entries, each as an async value of Unit.
 */
using System;
using System.Reactive;

namespace velneNex.Umbrella.Services.Contract.Analytics
{
	public interface IAnalyticsService
	{
		String Name { get; }

		IAsyncValue<Unit> SetLocation(Double latitude, Double longitude, Single accuracy);
		IAsyncValue<Unit> Log(IAnalyticsEntry entry);
	}

	public enum LogTypes
	{
		Event,
		Error,
		Navigation
	}
}
