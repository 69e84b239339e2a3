/*
 * Keeps settings in a plain in-memory dictionary as the storage behind SettingProviderBase. The
 * base class runs each read and write on its access scheduler and signals dirty after each write,
 * while this class guards the dictionary with its own lock.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Services.Settings
{
	public class InMemoryStorageSettingProvider : SettingProviderBase, IDisposable
	{
		private readonly object _storageLock = new object();
		private readonly IScheduler _saveScheduler;
		private IDictionary<string, object> _dictionary = new Dictionary<string,object>();

		public InMemoryStorageSettingProvider(IScheduler accessScheduler)
			: base(accessScheduler)
		{
		}

		protected override bool InternalGetValue<T>(string name, out T value)
		{
			lock (_storageLock)
			{
				object obj;
				if (_dictionary.TryGetValue(name, out obj))
				{
					// A stored value of a different type makes this cast throw, and a stored null
					// read as a value type throws as well.
					value = (T)obj;
					return true;
				}
				else
				{
					value = default(T);
					return false;
				}
			}
		}

		protected override void InternalSetValue<T>(string name, T value)
		{
			lock (_storageLock)
			{
				_dictionary[name] = value;
			}
		}
	}
}
