using System;
using System.Net;

namespace velneNex.Umbrella.Web.Phone
{
	/// <summary>
	/// The default maker of the queries' web requests: the platform's HTTP request for the URI.
	/// </summary>
	public class WebRequestCreate : IWebRequestCreate
	{
		public WebRequest Create(Uri uri)
		{
			return WebRequest.CreateHttp(uri);
		}
	}
}
