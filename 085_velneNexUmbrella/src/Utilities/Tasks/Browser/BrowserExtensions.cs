/*
 * Lets callers pass a URL string; new Uri throws UriFormatException for a string that is not a
 * valid absolute URI and ArgumentNullException for null.
 */
using System;

namespace velneNex.Umbrella.Utilities.Tasks.Browser
{
	public static class BrowserExtensions
	{
		public static void NavigateTo(this IBrowser browser, string url)
		{
			browser.NavigateTo(new Uri(url));
		}

		public static IAsyncValue<bool> NavigateToAsync(this IBrowser browser, string url)
		{
			return browser.NavigateToAsync(new Uri(url));
		}
	}
}
