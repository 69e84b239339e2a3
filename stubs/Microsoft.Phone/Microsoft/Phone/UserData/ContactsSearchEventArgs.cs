// Stands in for the phone's Microsoft.Phone.UserData.ContactsSearchEventArgs (Microsoft.Phone.dll).
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.UserData
{
    public sealed class ContactsSearchEventArgs : EventArgs
    {
        internal ContactsSearchEventArgs(string filter, FilterKind filterKind, IEnumerable<Contact> results, object state)
        {
            Filter = filter;
            FilterKind = filterKind;
            Results = results;
            State = state;
        }

        public string Filter { get; private set; }

        public FilterKind FilterKind { get; private set; }

        public IEnumerable<Contact> Results { get; private set; }

        public object State { get; private set; }
    }
}
