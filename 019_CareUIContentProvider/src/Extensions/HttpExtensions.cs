/*
 * Wraps HttpWebRequest's Begin/End response pair in a Task that callers can await. When the server
 * answers with an error status, the task completes with that error response and is not faulted.
 */
using System.Net;
using System.Threading.Tasks;

namespace CareUI.ContentProvider.Extensions
{
    public static class HttpExtensions
    {
        public static Task<HttpWebResponse> GetResponseAsync(this HttpWebRequest request)
        {
            var taskComplete = new TaskCompletionSource<HttpWebResponse>();
            // The request travels as the async state and is cast back inside the callback, so
            // EndGetResponse is called on the same object that began the call.
            request.BeginGetResponse(asyncResponse =>
            {
                try
                {
                    HttpWebRequest responseRequest = (HttpWebRequest)asyncResponse.AsyncState;
                    HttpWebResponse someResponse = (HttpWebResponse)responseRequest.EndGetResponse(asyncResponse);
                    taskComplete.TrySetResult(someResponse);
                }
                catch (WebException webExc)
                {
                    HttpWebResponse failedResponse = (HttpWebResponse)webExc.Response;
                    // TrySetResult is used in both branches, so a second attempt to complete the
                    // task is ignored and does not throw.
                    taskComplete.TrySetResult(failedResponse);
                }
            }, request);
            return taskComplete.Task;
        }
    }
}
