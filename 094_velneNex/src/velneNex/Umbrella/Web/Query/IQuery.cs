/*
 * Exposes a query's address and headers; its response comes as an async value or an observable.
 */
using System;
using System.Collections.Generic;

namespace velneNex.Umbrella.Web.Query
{
	public interface IQuery : IAsyncValue<QueryResponse>, IObservable<QueryResponse>, IServiceLocatorProvider
	{
		Uri Uri { get; }

		IEnumerable<KeyValuePair<string, string>> Headers { get; }
	}
}
