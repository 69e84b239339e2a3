// Replaces the usage-analytics SDK's AnalyticsHandleAsyncInstanceArgs: the outcome of BeginGetInstanceAsync.
namespace Nokia.Analytics
{
    public sealed class AnalyticsHandleAsyncInstanceArgs
    {
        internal AnalyticsHandleAsyncInstanceArgs(AnalyticsHandle handle)
        {
            Handle = handle;
            ConstructionResult = handle != null ? Result.Success : Result.Failure;
        }

        public enum Result
        {
            Success,
            Failure
        }

        public AnalyticsHandle Handle { get; private set; }

        public Result ConstructionResult { get; private set; }

        public bool IsHandleAvailable
        {
            get { return Handle != null; }
        }
    }
}
