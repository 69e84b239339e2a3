using System;
using System.Net;
using System.IO;
using System.Threading.Tasks;

namespace Raldavan.Common.Web
{
    public static class HttpExtensions
    {
        /// <summary>
        /// Wraps the event-based download in a task that faults with the error reported in the
        /// completed event.
        /// </summary>
        public static Task<string> DownloadStringTask(this WebClient webClient, Uri uri)
        {
            var tcs = new TaskCompletionSource<string>();
            // The handler is attached before the download starts, so the completion event cannot
            // be missed.
            DownloadStringCompletedEventHandler handler = null;
            handler = (s, e) => {
                webClient.DownloadStringCompleted -= handler;
                if (e.Error != null)
                    tcs.SetException(e.Error);
                else
                    tcs.SetResult(e.Result);
            };
            webClient.DownloadStringCompleted += handler;
            // The call returns at once, and the result arrives through the handler above.
            webClient.DownloadStringAsync(uri);

            return tcs.Task;
        }

        /// <summary>
        /// Wraps the Begin/End response pattern in a task.
        /// </summary>
        public static Task<WebResponse> GetResponseAsync(this WebRequest req)
        {
            var tcs = new TaskCompletionSource<WebResponse>();

            // success callback to send result to TaskCompletionSource
            Action<IAsyncResult> respCallback = r => {
                try {
                    // get the response
                    WebResponse resp = req.EndGetResponse(r);

                    // send result to TaskCompletionSource
                    tcs.SetResult(resp);
                }
                catch (Exception ex) {
                    // Any failure from EndGetResponse, including a failed HTTP status, faults the
                    // returned task instead of escaping on the callback thread.
                    tcs.SetException(ex);
                }
            };

            // begin async call to 'getresponse' method
            req.BeginGetResponse(new AsyncCallback(respCallback), null);

            // return Task based on TaskCompletionSource
            return tcs.Task;
        }

        /// <summary>
        /// Wraps the Begin/End request-stream pattern in a task.
        /// </summary>
        public static Task<Stream> GetRequestStreamAsync(this WebRequest req)
        {
            var tcs = new TaskCompletionSource<Stream>();

            // success callback to send result to TaskCompletionSource
            Action<IAsyncResult> respCallback = r => {
                try {
                    // get the stream
                    Stream stream = req.EndGetRequestStream(r);

                    // send result to TaskCompletionSource
                    tcs.SetResult(stream);
                }
                catch (Exception ex) {
                    // A failure to open the stream faults the task, so the caller sees it when
                    // awaiting.
                    tcs.SetException(ex);
                }
            };

            // begin async call to 'getrequeststream' method
            req.BeginGetRequestStream(new AsyncCallback(respCallback), null);

            // return Task based on TaskCompletionSource
            return tcs.Task;
        }

    }
}
