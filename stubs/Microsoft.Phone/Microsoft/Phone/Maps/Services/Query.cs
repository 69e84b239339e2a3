// Stands in for the phone's Microsoft.Phone.Maps.Services.Query<T> (Microsoft.Phone.Maps.dll): a query is
// recorded for the host to print and completes, after the caller returns, with what the query answers from
// the host's data (ReverseGeocodeQuery: the places file that PHONE_MAP_PLACES names), else with no results.
using System;
using PhoneHostRuntime;

namespace Microsoft.Phone.Maps.Services
{
    public abstract class Query<T>
    {
        public event EventHandler<QueryCompletedEventArgs<T>> QueryCompleted;

        public bool IsBusy { get; private set; }

        public void QueryAsync()
        {
            QueryAsync(null);
        }

        public void QueryAsync(object userState)
        {
            if (IsBusy)
            {
                throw new InvalidOperationException("The query is already running.");
            }
            IsBusy = true;
            HostRecords.Add("maps", GetType().Name + Describe());
            QueryCompletedEventArgs<T> e = new QueryCompletedEventArgs<T>(Answer(), null, false, userState);
            HostLoop.Post(() =>
            {
                IsBusy = false;
                EventHandler<QueryCompletedEventArgs<T>> handler = QueryCompleted;
                if (handler != null)
                {
                    handler(this, e);
                }
            });
        }

        internal abstract string Describe();

        internal abstract T EmptyResult();

        internal virtual T Answer()
        {
            return EmptyResult();
        }
    }
}
