/*
 * A cached value with its creation date. The parameterless constructor lets it be built through
 * its setters.
 */
using System;

namespace velneNex.Umbrella.Web.Cache
{
	public class CacheItem<T>
	{
		public CacheItem()
		{
		}

		public CacheItem(DateTimeOffset creationDate, T value)
		{
			this.CreationDate = creationDate;
			this.Value = value;
		}

		public DateTimeOffset CreationDate { get; set; }
		public T Value { get; set; }
	}
}
