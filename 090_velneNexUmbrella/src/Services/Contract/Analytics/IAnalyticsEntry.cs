using System;
using System.Collections.Generic;

namespace velneNex.Umbrella.Services.Contract.Analytics
{
	/// <summary>
	/// A single analytics record. Implementations collect parameters, then hand themselves to the
	/// service on Send.
	/// </summary>
	public interface IAnalyticsEntry
	{
		/// <summary>
		/// Gets the type of the log.
		/// </summary>
		/// <value>
		/// The type of the log.
		/// </value>
		LogTypes Type { get; }
		/// <summary>
		/// Gets the parameters.
		/// </summary>
		/// <value>
		/// The parameters.
		/// </value>
		Dictionary<String, String> Parameters { get; }

		/// <summary>
		/// Gets the name of the log.
		/// </summary>
		/// <value>
		/// The name of the log.
		/// </value>
		String Name { get; }

		/// <summary>
		/// Gets the timestamp utc of the log.
		/// </summary>
		/// <value>
		/// The timestamp utc.
		/// </value>
		DateTime TimestampUtc { get; }

		/// <summary>
		/// Gets the exception if any that was thrown.
		/// </summary>
		/// <value>
		/// The error.
		/// </value>
		Exception Error { get; }

		/// <summary>
		/// Sends this entry to its analytics service. Errors are not reported back to the caller.
		/// </summary>
		void Send();
	}
}
