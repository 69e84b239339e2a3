// Stands in for the phone's Microsoft.Phone.UserData.Contacts (Microsoft.Phone.dll): the phone's address book is
// the file that PHONE_CONTACTS names ("Display name|Telephone|Email" a line; empty without it). A search by
// display name finds the contacts whose name starts with the filter, by phone number those whose number ends
// with the filter's last digits (at most eight), with None all; it completes after the caller returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Phone.UserData
{
    public sealed class Contacts
    {
        public event EventHandler<ContactsSearchEventArgs> SearchCompleted;

        public void SearchAsync(string filter, FilterKind filterKind, object state)
        {
            ContactsSearchEventArgs e = new ContactsSearchEventArgs(filter, filterKind, AddressBook().Where(c => Matches(c, filter ?? "", filterKind)).ToArray(), state);
            HostLoop.Post(() =>
            {
                EventHandler<ContactsSearchEventArgs> handler = SearchCompleted;
                if (handler != null)
                {
                    handler(this, e);
                }
            });
        }

        private static Contact[] AddressBook()
        {
            string file = Environment.GetEnvironmentVariable("PHONE_CONTACTS");
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return new Contact[0];
            return File.ReadAllLines(file).Select(l => l.Split('|')).Where(f => f[0].Trim().Length > 0).Select(f =>
            {
                Contact contact = new Contact { DisplayName = f[0].Trim() };
                if (f.Length > 1 && f[1].Trim().Length > 0) ((List<ContactPhoneNumber>)contact.PhoneNumbers).Add(new ContactPhoneNumber { PhoneNumber = f[1].Trim() });
                if (f.Length > 2 && f[2].Trim().Length > 0) ((List<ContactEmailAddress>)contact.EmailAddresses).Add(new ContactEmailAddress { EmailAddress = f[2].Trim() });
                return contact;
            }).ToArray();
        }

        private static bool Matches(Contact contact, string filter, FilterKind kind)
        {
            switch (kind)
            {
                case FilterKind.None: return true;
                case FilterKind.DisplayName: return contact.DisplayName.StartsWith(filter, StringComparison.CurrentCultureIgnoreCase);
                case FilterKind.PhoneNumber:
                    string digits = Digits(filter);
                    digits = digits.Substring(Math.Max(0, digits.Length - 8));
                    return digits.Length > 0 && contact.PhoneNumbers.Any(p => Digits(p.PhoneNumber).EndsWith(digits));
                case FilterKind.EmailAddress: return contact.EmailAddresses.Any(m => string.Equals(m.EmailAddress, filter, StringComparison.OrdinalIgnoreCase));
                default: return false;
            }
        }

        private static string Digits(string number)
        {
            return new string((number ?? "").Where(char.IsDigit).ToArray());
        }
    }
}
