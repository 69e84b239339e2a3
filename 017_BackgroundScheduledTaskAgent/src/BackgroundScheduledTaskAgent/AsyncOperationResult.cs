/*
 * Base result for asynchronous operations, starting as unsuccessful with a fresh Error instance.
 */
using Alrovia.Foundation.Network;

namespace BackgroundScheduledTaskAgent
{
    public class AsyncOperationResult
    {
        public bool IsSuccessful { get; set; }
        public Error Error { get; set; }

        public AsyncOperationResult()
        {
            IsSuccessful = false;
            Error = new Error();
        }
    }
}
