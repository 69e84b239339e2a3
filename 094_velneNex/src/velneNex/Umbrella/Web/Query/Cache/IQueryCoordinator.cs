using System;

namespace velneNex.Umbrella.Web.Query.Cache
{
	/// <summary>
	/// Links a source observable with the cache entry keyed by its query.
	/// </summary>
	public interface IQueryCoordinator
	{
		/// <summary>
		///   Utility method:
		///   - Get cache value. Null or invalid one will be send to unique observer [1]
		///   - Subscribe to source
		///   - Update cache and send value to subscribers [2]
		/// </summary>
		/// <typeparam name="T">Data type returned by the IObservable&lt;&gt; source</typeparam>
		/// <param name="sourceQuery">The query that must be used as key in the cache system</param>
		/// <param name="source">Source observable whose result must be updated in the cache</param>
		/// <returns>A cold observable</returns>
		IObservable<T> Observe<T>(IQuery sourceQuery, Func<IObservable<T>> source);
	}
}
