using System;
using System.Collections.Generic;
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

		/// <summary>
		/// The query parameters of the address, decoded ('+' as a space); a repeated name keeps
		/// its last value.
		/// </summary>
		public static IDictionary<string, string> GetParameters(this Uri uri)
		{
			var parameters = new Dictionary<string, string>();
			var text = uri.OriginalString;
			var hash = text.IndexOf('#');
			if (hash >= 0)
			{
				text = text.Substring(0, hash);
			}
			var question = text.IndexOf('?');
			if (question < 0)
			{
				return parameters;
			}
			foreach (var pair in text.Substring(question + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var equal = pair.IndexOf('=');
				var name = equal < 0 ? pair : pair.Substring(0, equal);
				var value = equal < 0 ? string.Empty : pair.Substring(equal + 1);
				parameters[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
			}
			return parameters;
		}

		/// <summary>
		/// The extension of the address's path, dot included, or empty.
		/// </summary>
		public static string GetExtension(this Uri uri)
		{
			var path = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString.Split('?', '#')[0];
			return System.IO.Path.GetExtension(path);
		}

		/// <summary>
		/// Downloads the resource when subscribed, on the scheduler, and yields its content.
		/// </summary>
		public static IObservable<System.IO.Stream> GetStream(this Uri uri, IWebRequestCreate webRequestProvider, System.Reactive.Concurrency.IScheduler scheduler)
		{
			return Observable.Defer(() => Observable.FromAsync(() => webRequestProvider.Create(uri).GetResponseAsync(), scheduler))
				.Select(response =>
				{
					using (response)
					{
						var content = new System.IO.MemoryStream();
						response.GetResponseStream().CopyTo(content);
						content.Position = 0;
						return (System.IO.Stream)content;
					}
				});
		}

		/// <summary>
		/// Whether the address is on the phone: relative, or in the app's package, data or
		/// isolated store.
		/// </summary>
		public static bool IsLocal(this Uri uri)
		{
			return !uri.IsAbsoluteUri || uri.Scheme == "isostore" || uri.Scheme == "appdata" || uri.Scheme == "ms-appx" || uri.Scheme == "ms-appdata" || uri.IsFile;
		}

		/// <summary>
		/// The resource's content when subscribed: a file of the app's package or isolated store
		/// for a local address, else a download.
		/// </summary>
		public static IObservable<System.IO.Stream> GetStream(this Uri uri)
		{
			if (!uri.IsLocal())
			{
				return uri.GetStream(new Web.Phone.WebRequestCreate(), System.Reactive.Concurrency.Scheduler.Default);
			}
			return Observable.Start(() =>
			{
				if (uri.IsAbsoluteUri && uri.Scheme == "isostore")
				{
					var store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication();
					return (System.IO.Stream)store.OpenFile(uri.AbsolutePath.TrimStart('/'), System.IO.FileMode.Open, System.IO.FileAccess.Read);
				}
				return System.Windows.Application.GetResourceStream(uri).Stream;
			});
		}
	}
}
