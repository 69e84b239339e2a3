using System;
using System.Collections.Generic;
using velneNex.Umbrella.Threading;

namespace velneNex.Umbrella.Extensions
{
	public static class SynchronizableExtensions
	{
		/// <summary>
		/// The value under the key; a missing one is made by the factory and stored, under the lock.
		/// </summary>
		public static TValue FindOrCreate<TKey, TValue>(this ISynchronizable<IDictionary<TKey, TValue>> store, TKey key, Func<TValue> factory)
		{
			return store.Lock.Write(d => d.FindOrCreate(key, factory));
		}
	}
}
