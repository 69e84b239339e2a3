// Stands in for the phone's Microsoft.Phone.UserData.Contact (Microsoft.Phone.dll).
using System.Collections.Generic;

namespace Microsoft.Phone.UserData
{
    public sealed class Contact
    {
        internal Contact()
        {
            EmailAddresses = new List<ContactEmailAddress>();
            PhoneNumbers = new List<ContactPhoneNumber>();
        }

        public string DisplayName { get; internal set; }

        public IEnumerable<ContactEmailAddress> EmailAddresses { get; private set; }

        public IEnumerable<ContactPhoneNumber> PhoneNumbers { get; private set; }
    }
}
