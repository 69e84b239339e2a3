using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Nokia.Beamer.Server
{
    /// <summary>
    /// This class provides a set of functions to compose a sequence of async calls.
    /// </summary>
    public static class AsyncWrappersWP8
    {
        /// <summary>
        /// This function will return a <see cref="Task"/> instance, result of 
        /// this task is the request stream to be operated.
        /// The purpose of this function is to provide an asynchronously version for 
        /// <see cref="WebRequest.BeginGetRequestStream(AsyncCallback, Object)"/>.
        /// </summary>
        /// <param name="request">The web request instance being issued.</param>
        /// <returns>The task instance which can be cancelled or awaited.</returns>
        public static Task<Stream> GetRequestStreamAsync(this WebRequest request)
        {
            //initializes a task completion source instance.
            var tcs = new TaskCompletionSource<Stream>();

            //invoke the BeginGetRequestStream function
            request.BeginGetRequestStream(ar =>
            {
                //once the call is done, 
                try
                {
                    //set the task result with the EndGetRequestStream result.)
                    tcs.TrySetResult(request.EndGetRequestStream(ar));
                }
                catch (Exception e)
                {
                    //if there are any exception, set the task exception.
                    //the task will be faulted eventually.
                    tcs.TrySetException(e);
                }
            }, request);

            // The task completes on the callback thread, so awaiting code may resume there rather
            // than on the caller's thread.
            return tcs.Task;
        }

            /// <summary>
    /// This function will return a <see cref="Task"/> instance, result of 
    /// this task is the request response to be operated.
    /// The purpose of this function is to provide an asynchronously version for 
    /// <see cref="WebRequest.BeginGetResponse(AsyncCallback, Object)"/>.
    /// </summary>
    /// <param name="request">The web request instance being issued.</param>
    /// <returns>The task instance which can be cancelled or awaited.</returns>
        public static Task<WebResponse> GetResponseAsync(this WebRequest request)
        {
            //initializes a task completion source instance.
            var tcs = new TaskCompletionSource<WebResponse>();

            //invoke the BeginGetResponse function
            request.BeginGetResponse(ar =>
            {
                //once the call is done, 
                try
                {
                    //set the task result with the EndGetResponse result.)
                    tcs.TrySetResult(request.EndGetResponse(ar));
                }
                catch (Exception e)
                {
                    //if there are any exception, set the task exception.
                    //the task will be faulted eventually.
                    tcs.TrySetException(e);
                }
            }, request);

            // Any exception from EndGetResponse, including one raised for an error status, faults
            // the task instead of being thrown here.
            return tcs.Task;
        }
    }
}
