/*
 * Exposes typed settings keyed by TKey on top of an ISettingProvider, using key.ToString() as the
 * stored name. GetValue first yields the stored value; if none exists and a default is supplied,
 * it computes the default, writes it back through SetValue and then yields it. The result also
 * keeps emitting each value later set for an equal key through this service. SetValue forwards to
 * the provider and announces the change on _settingsUpdate only after the provider's write
 * succeeds.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Services.Contract.Settings;
using System.Reactive.Subjects;

namespace velneNex.Umbrella.Services.Settings
{
	public class SettingsService<TKey> : ISettingsService<TKey>, IDisposable
	{
		private readonly IScheduler _scheduler;
		private ISettingProvider _provider;
		private readonly Subject<Tuple<TKey, object>> _settingsUpdate = new Subject<Tuple<TKey, object>>();

		public SettingsService(ISettingProvider provider, IScheduler scheduler)
		{
			_scheduler = scheduler;
			_provider = provider;
		}

		public IObservable<TValue> GetValue<TValue>(TKey key, Func<IAsyncValue<TValue>> defaultSelector = null)
		{
			var setting = _provider.GetValue<TValue>(key.ToString());
			var defaultValue = defaultSelector.SelectOrDefault(s => s());
			// With a null selector defaultValue stays null, so a missing setting yields no initial
			// value.
			if (defaultValue != null)
			{
				setting = setting.WhenEmpty(defaultValue.SelectValue(value => SetValue(key, value).Select(_ => value)))
					.AsAsyncValue();
			}
			
			return Observable.Merge(
				setting,
				_settingsUpdate
					.Where(u => u.T.Equals(key))
					.Select(u => (TValue)u.U)
			, _scheduler);
		}

		public IObservable<TValue> GetValue<TValue>(TKey key, Func<TValue> defaultSelector = null)
		{
			// Wraps a plain default factory as deferred work on this service's scheduler so it
			// fits the asynchronous overload.
			return GetValue(key, defaultSelector.SelectOrDefault<Func<TValue>, Func<IAsyncValue<TValue>>>(selector => () => AsyncValue.DeferredStart(() => selector(), _scheduler)));
		}
		
		public IAsyncValue<Unit> SetValue<T>(TKey key, T value)
		{
			return _provider.SetValue(key.ToString(), value)
				.Do(_ => _settingsUpdate.OnNext(new Tuple<TKey, object>{T = key, U = value}))
				.AsAsyncValue();
		}

		public void Dispose()
		{
			_settingsUpdate.Dispose();
		}
	}
}
