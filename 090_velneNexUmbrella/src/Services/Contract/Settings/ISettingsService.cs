/*
 * Settings keyed by TKey. Reads are observables with an optional default, given directly or as an
 * async value.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Services.Contract.Settings
{
	public interface ISettingsService<TKey>
	{
		IObservable<TValue> GetValue<TValue>(TKey key, Func<TValue> defaultSelector = null);
		
		IObservable<TValue> GetValue<TValue>(TKey key, Func<IAsyncValue<TValue>> defaultSelector);

		IAsyncValue<Unit> SetValue<TValue>(TKey key, TValue value);
	}
}
