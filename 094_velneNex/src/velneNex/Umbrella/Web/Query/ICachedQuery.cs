using System;

namespace velneNex.Umbrella.Web.Query
{
	/// <summary>
	/// A query whose cache key can be adjusted by ignoring parameters or by a custom selector.
	/// </summary>
	public interface ICachedQuery : IQuery
	{
		/// <summary>
		///   Add a parameter to ignore in the key selector
		/// </summary>
		void AddIgnoredParameter(string parameterName);

		/// <summary>
		///   Add a function to select the key from current query and base key
		/// </summary>
		void AddCustomKeySelector(Func<IQuery, string, string> selector);
	}
}
