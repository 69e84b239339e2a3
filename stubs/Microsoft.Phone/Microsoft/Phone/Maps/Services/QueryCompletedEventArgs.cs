// Stands in for the phone's Microsoft.Phone.Maps.Services.QueryCompletedEventArgs<T> (Microsoft.Phone.Maps.dll).
using System;
using System.ComponentModel;

namespace Microsoft.Phone.Maps.Services
{
    public sealed class QueryCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        internal QueryCompletedEventArgs(T result, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            Result = result;
        }

        public T Result { get; private set; }
    }
}
