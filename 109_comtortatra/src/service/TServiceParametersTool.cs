/*
 * Converts the raw dictionaries of a parsed service configuration into a tree of IParameter
 * objects: maps of maps become nested Parameter nodes and strings become ParameterValue leaves.
 * getStructuredParameter drives the build, getMapMapParameter and getMapParameter handle the two
 * nesting levels, and getValueParameter also supplies the null-valued leaf that Parameter.getP
 * stores for missing keys.
 */
using System.Collections;
using System.Collections.Generic;

namespace com.tortatra.service
{
	/// <summary>
	/// Javadoc for class :  < The 'parameters' markup.
	/// </summary>
	public class TServiceParametersTool
	{

		public static com.tortatra.service.IParameter getStructuredParameter(com.tortatra.service.ServiceParserConfig.TServiceParameters tsp)
		{
			System.Collections.IDictionary parameters = tsp._parameters;

			System.Collections.IDictionary parametersList = tsp._parametersList;


			com.tortatra.service.IParameter parameter = com.tortatra.service.TServiceParametersTool.getMapMapParameter(parameters);
			System.Collections.IEnumerator it = parametersList.GetEnumerator();
			while (it.MoveNext())
			{
				System.Collections.DictionaryEntry entry = (System.Collections.DictionaryEntry) it.Current;
				string name = (string) entry.Key;
				// Each list entry becomes a child named by its key; since Parameter.add lowercases
				// keys, a list entry whose name matches a top-level key case-insensitively
				// replaces that key's node.
				parameter.add(name, com.tortatra.service.TServiceParametersTool.getMapMapParameter((System.Collections.IDictionary) entry.Value));
			}
			return parameter;
		}

		public static com.tortatra.service.IParameter getMapMapParameter(System.Collections.IDictionary map)
		{
			com.tortatra.service.Parameter param = new com.tortatra.service.Parameter();
			System.Collections.IEnumerator it = map.GetEnumerator();
			while (it.MoveNext())
			{
				System.Collections.DictionaryEntry entry = (System.Collections.DictionaryEntry) it.Current;
				// Every value at this level must be an IDictionary, or the cast throws
				// InvalidCastException.
				param.add((string) entry.Key, com.tortatra.service.TServiceParametersTool.getMapParameter((System.Collections.IDictionary) entry.Value));
			}
			return param;
		}

		public static com.tortatra.service.IParameter getMapParameter(System.Collections.IDictionary map)
		{
			com.tortatra.service.Parameter param = new com.tortatra.service.Parameter();
			System.Collections.IEnumerator it = map.GetEnumerator();
			while (it.MoveNext())
			{
				System.Collections.DictionaryEntry entry = (System.Collections.DictionaryEntry) it.Current;
				// Special case for "name" value, which is not a parameter
				if (!"name".ToUpper().Equals(((string) entry.Key).ToUpper()))
					param.add((string) entry.Key, com.tortatra.service.TServiceParametersTool.getValueParameter((string) entry.Value));
			}
			return param;
		}

		/// <summary>
		/// Wraps a string, possibly null, in a leaf; with a null value, getString returns the
		/// caller's default.
		/// </summary>
		public static com.tortatra.service.IParameter getValueParameter(string value)
		{
			return new com.tortatra.service.ParameterValue(value);
		}
	}
}
