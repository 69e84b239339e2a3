using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Web.Query
{
	/// <summary>
	/// Holds the mutable state of a request before it becomes a query: headers, URL and payload
	/// parameters, and transport options.
	/// </summary>
	public interface IQueryBuilder : IServiceLocatorProvider
	{
		IDictionary<string, string> HttpHeaders { get; }

		IDictionary<string, string> Parameters { get; }

		/// <summary>
		///   Get the entity that will serialize payload parameters to be send in the request
		/// </summary>
		IDictionary<string, string> PayloadParameters { get; }

		/// <summary>
		/// Sets the order used to sort the parameters.
		/// </summary>
		void SetParametersComparer(IComparer<string> comparer);

		Uri Uri { get; }

		string Method { get; }

		string ContentType { get; set; }

		IScheduler Scheduler { get; set; }

		bool AcceptCompression { get; set; }

		bool AllowAutoRedirect { get; set; }

		/// <summary>
		///   Get the stream to be used for request
		/// </summary>
		Stream GetRequestStream();

		/// <summary>
		/// Returns a builder, so calls can be chained.
		/// </summary>
		IQueryBuilder AppendPath(string value);
		Func<string, string> UrlEncoder { get; set; }
	}
}
