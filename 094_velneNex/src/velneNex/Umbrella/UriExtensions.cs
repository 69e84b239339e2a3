using System;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;

namespace velneNex.Umbrella
{
	public static class UriExtensions
	{
		[Obsolete("Use IWebRequestCreate")]
		public static HttpWebRequest AsHttpRequest(this Uri uri)
		{
			// Returns null when the scheme does not create an HttpWebRequest.
			var req = WebRequest.Create(uri);
			return req as HttpWebRequest;
		}
	}
}
