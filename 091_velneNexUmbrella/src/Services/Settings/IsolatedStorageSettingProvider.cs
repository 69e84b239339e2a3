/*
 * Stores settings in the application's isolated storage settings and writes them out in batches.
 * Each SetValue from the base class emits on the dirty subject, and the constructor throttles that
 * signal by one second on the save scheduler, so a burst of writes leads to one Save after a
 * second of quiet. Save errors inside the subscription are logged, not raised. Dispose saves once
 * more before the base releases the subscriptions.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using velneNex.Umbrella.Extensions;
using System.IO.IsolatedStorage;

namespace velneNex.Umbrella.Services.Settings
{
	public class IsolatedStorageSettingProvider : SettingProviderBase, IDisposable
	{
		private readonly object _storageLock = new object();
		private readonly IScheduler _saveScheduler;

		public IsolatedStorageSettingProvider(IScheduler accessScheduler, IScheduler saveScheduler)
			: base(accessScheduler)
		{
			_saveScheduler = saveScheduler;
			_dirtySubject
				.Throttle(TimeSpan.FromSeconds(1), saveScheduler)
				.Subscribe(_ =>
					{
						try
						{
							Save();
						}
						catch (Exception e)
						{
							this.Log().Error("Error occured trying to save settings.", e);
						}
					},
					e => this.Log().Error("Error occured trying to save settings.", e))
				.DisposeWith(_disposables);
			_dirtySubject.DisposeWith(_disposables);
		}

		private void Save()
		{
			lock (_storageLock)
			{
				IsolatedStorageSettings.ApplicationSettings.Save();
			}
		}

		protected override bool InternalGetValue<T>(string name, out T value)
		{
			bool ret;
			lock (_storageLock)
			{
				ret = IsolatedStorageSettings.ApplicationSettings.TryGetValue(name, out value);
			}
			return ret;
		}

		protected override void InternalSetValue<T>(string name, T value)
		{
			lock (_storageLock)
			{
				IsolatedStorageSettings.ApplicationSettings[name] = value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				Save();
			}
			catch (Exception)
			{
				// Rethrow only on an explicit Dispose; when called from the finalizer, a failed
				// save is dropped.
				if (disposing)
				{
					throw;
				}
			}

			base.Dispose(disposing);
		}
	}
}
