/*
 * Gives setting providers a common asynchronous front: GetValue and SetValue wrap the subclass's
 * InternalGetValue and InternalSetValue in deferred work on the access scheduler, so nothing
 * touches storage until the result is subscribed. A missing key completes the result without a
 * value instead of failing. Each set emits on _dirtySubject, which subclasses can watch to persist
 * changes, and _disposables collects what Dispose releases.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Services.Contract.Settings;

namespace velneNex.Umbrella.Services.Settings
{
	public abstract class SettingProviderBase : ISettingProvider, IDisposable
	{
		private readonly object _storageLock = new object();
		private readonly IScheduler _accessScheduler;
		protected readonly CompositeDisposable _disposables = new CompositeDisposable();
		protected readonly Subject<Unit> _dirtySubject = new Subject<Unit>();

		public SettingProviderBase(IScheduler accessScheduler)
		{
			_accessScheduler = accessScheduler;
			_dirtySubject.DisposeWith(_disposables);
		}

		public IAsyncValue<T> GetValue<T>(string name)
		{
			return AsyncValue.DeferredStart(() =>
			{
				T value;
				if (InternalGetValue(name, out value))
				{
					return Notification.CreateOnNext(value);
				}
				else
				{
					// Completing with no value lets callers such as SettingsService supply a
					// default through WhenEmpty.
					return Notification.CreateOnCompleted<T>();
				}
			}, _accessScheduler).AsAsyncValue();
		}

		public IAsyncValue<Unit> SetValue<T>(string name, T value)
		{
			return AsyncValue.DeferredStart(() =>
			{
				InternalSetValue(name, value);
				_dirtySubject.OnNext(Unit.Default);
			}, _accessScheduler);
		}

		protected abstract bool InternalGetValue<T>(string name, out T value);
		protected abstract void InternalSetValue<T>(string name, T value);

		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}
		~SettingProviderBase()
		{
			try
			{
				Dispose(false);
			}
			catch (Exception)
			{

			}
		}

		protected virtual void Dispose(bool disposing)
		{
			_disposables.Dispose();
		}
	}
}
