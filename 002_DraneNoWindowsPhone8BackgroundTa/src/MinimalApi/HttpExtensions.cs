/*
 * Wraps the callback-based WebClient and WebRequest operations as Tasks. Each method makes a
 * TaskCompletionSource, starts the operation, and returns its Task at once. When the operation
 * ends, the callback either completes the task with the result or faults it with the error.
 * Callers can then await these calls instead of handling events or Begin/End pairs.
 */
using System;
using System.Net;
using System.IO;
using System.Threading.Tasks;

namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
	public static class HttpExtensions
	{
		public static Task<string> DownloadStringTask(this WebClient webClient, Uri uri)
		{
			var tcs = new TaskCompletionSource<string>();
			// The handler removes itself when it runs, so reusing one WebClient does not make
			// earlier handlers fire again on later completions.
			DownloadStringCompletedEventHandler handler = null;
			handler = (s, e) =>
			{
				webClient.DownloadStringCompleted -= handler;
				if (e.Error != null)
				{
					tcs.SetException(e.Error);
				}
				else
				{
					tcs.SetResult(e.Result);
				}
			};
			webClient.DownloadStringCompleted += handler;
			webClient.DownloadStringAsync(uri);
			return tcs.Task;
		}

		public static Task<WebResponse> GetResponseAsync(this WebRequest req)
		{
			var tcs = new TaskCompletionSource<WebResponse>();
			// The End call inside the callback is what surfaces any failure, so the try/catch
			// turns it into a faulted task rather than an exception on the callback thread.
			req.BeginGetResponse(r =>
				{
					try {
						var res = req.EndGetResponse(r);
						tcs.SetResult(res);
					} catch (Exception e) {
						tcs.SetException(e);
					};
				}, null);
			return tcs.Task;
		}

		public static Task<Stream> GetRequestStreamAsync(this WebRequest req)
		{
			var tcs = new TaskCompletionSource<Stream>();
			// This mirrors GetResponseAsync: the stream is only available once the callback runs
			// and EndGetRequestStream returns it.
			req.BeginGetRequestStream(r =>
				{
					try {
						var res = req.EndGetRequestStream(r);
						tcs.SetResult(res);
					} catch (Exception e) {
						tcs.SetException(e);
					};
				}, null);
			return tcs.Task;
		}
	}
}
