// Stands in for the phone's Microsoft.Phone.UserData.Contacts (Microsoft.Phone.dll): the host's address
// book is empty, so a search completes, after the caller returns, with no contacts.
using System;

namespace Microsoft.Phone.UserData
{
    public sealed class Contacts
    {
        public event EventHandler<ContactsSearchEventArgs> SearchCompleted;

        public void SearchAsync(string filter, FilterKind filterKind, object state)
        {
            ContactsSearchEventArgs e = new ContactsSearchEventArgs(filter, filterKind, new Contact[0], state);
            HostLoop.Post(() =>
            {
                EventHandler<ContactsSearchEventArgs> handler = SearchCompleted;
                if (handler != null)
                {
                    handler(this, e);
                }
            });
        }
    }
}
