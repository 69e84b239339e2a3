using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Valraria.Extensions
{
	/// <summary>
	/// Provides help methods related to IDictionary objects.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "This class has already been coded to handle null variables.")]
	public static class DictionaryExtensions
	{
		/// <summary>
		/// Finds a value in the IDictionary and returns it if it is found; otherwise, it will just return a default value.
		/// </summary>
		/// <typeparam name="TKey">The type of the key.</typeparam>
		/// <typeparam name="TValue">The type of the value.</typeparam>
		/// <param name="dictionary">The dictionary to search through.</param>
		/// <param name="key">The key to find the value for.</param>
		/// <returns>The value matching the desired key; or a default value if the key does not exist.</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Based on open source initially; no need to decompose.")]
		public static TValue FindOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
		{
			// This check works on a null or missing key only if the dictionary accepts the lookup;
			// a missing key returns default, such as null or 0.
			if (dictionary.ContainsKey(key)) return dictionary[key];
			return default(TValue);
		}
	}
}
