// Stands in for the Facebook SDK's FacebookApiEventArgs: a query's result or error.
using System;

namespace Facebook
{
    public class FacebookApiEventArgs : EventArgs
    {
        private readonly object result;

        public FacebookApiEventArgs(Exception error, object result)
        {
            Error = error;
            this.result = result;
        }

        public Exception Error { get; private set; }

        public object GetResultData()
        {
            return result;
        }
    }
}
