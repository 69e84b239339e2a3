using System.Collections;
using System.Collections.Generic;
using velneNex.Umbrella.Threading;

namespace velneNex.Umbrella.Collections
{
	/// <summary>
	/// A dictionary whose every call holds its lock; Lock runs longer work under the same hold.
	/// </summary>
	public class SynchronizedDictionary<TKey, TValue> : IDictionary<TKey, TValue>, ISynchronizable<IDictionary<TKey, TValue>>
	{
		private readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();
		private readonly Lock<IDictionary<TKey, TValue>> _lock;

		public SynchronizedDictionary()
		{
			_lock = new Lock<IDictionary<TKey, TValue>>(_items);
		}

		public SynchronizedDictionary(IDictionary<TKey, TValue> items)
			: this()
		{
			foreach (var item in items)
			{
				_items.Add(item.Key, item.Value);
			}
		}

		public Lock<IDictionary<TKey, TValue>> Lock
		{
			get { return _lock; }
		}

		/// <summary>
		/// The value under the key; a missing one is made by the factory and stored, under the lock.
		/// </summary>
		public TValue FindOrCreate(TKey key, System.Func<TValue> factory)
		{
			return _lock.Write(d => velneNex.Umbrella.Extensions.EnumerableExtensions.FindOrCreate(d, key, factory));
		}

		public TValue this[TKey key]
		{
			get { return _lock.Read(d => d[key]); }
			set { _lock.Write(d => d[key] = value); }
		}

		public ICollection<TKey> Keys
		{
			get { return _lock.Read(d => (ICollection<TKey>)new List<TKey>(d.Keys)); }
		}

		public ICollection<TValue> Values
		{
			get { return _lock.Read(d => (ICollection<TValue>)new List<TValue>(d.Values)); }
		}

		public int Count
		{
			get { return _lock.Read(d => d.Count); }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add(TKey key, TValue value)
		{
			_lock.Write(d => d.Add(key, value));
		}

		public void Add(KeyValuePair<TKey, TValue> item)
		{
			_lock.Write(d => d.Add(item));
		}

		public void Clear()
		{
			_lock.Write(d => d.Clear());
		}

		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			return _lock.Read(d => d.Contains(item));
		}

		public bool ContainsKey(TKey key)
		{
			return _lock.Read(d => d.ContainsKey(key));
		}

		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			_lock.Read(d => d.CopyTo(array, arrayIndex));
		}

		public bool Remove(TKey key)
		{
			return _lock.Write(d => d.Remove(key));
		}

		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			return _lock.Write(d => d.Remove(item));
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			lock (_items)
			{
				return _items.TryGetValue(key, out value);
			}
		}

		/// <summary>
		/// Enumerates a copy, so the dictionary may change meanwhile.
		/// </summary>
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return _lock.Read(d => new List<KeyValuePair<TKey, TValue>>(d)).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
