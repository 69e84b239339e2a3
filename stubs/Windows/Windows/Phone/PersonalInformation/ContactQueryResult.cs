// Stand-in for the phone's Windows.Phone.PersonalInformation.ContactQueryResult (Windows Runtime).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Phone.PersonalInformation
{
    public sealed class ContactQueryResult
    {
        private readonly IReadOnlyList<StoredContact> contacts;

        internal ContactQueryResult(IReadOnlyList<StoredContact> contacts)
        {
            this.contacts = contacts;
        }

        public IAsyncOperation<IReadOnlyList<StoredContact>> GetContactsAsync()
        {
            return Task.FromResult(contacts).AsAsyncOperation();
        }
    }
}
