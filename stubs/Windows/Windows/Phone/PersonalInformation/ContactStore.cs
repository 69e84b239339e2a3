// Stand-in for the phone's Windows.Phone.PersonalInformation.ContactStore (Windows Runtime): the app's own
// contacts, kept for the run. Every change raises RevisionNumber. The store starts with the contacts of the
// file that PHONE_CONTACTS names, one a line: "Display name|Telephone|Email" (the last two may be empty).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Phone.PersonalInformation
{
    public sealed class ContactStore
    {
        private static readonly ContactStore store = new ContactStore();
        private readonly Dictionary<string, StoredContact> contacts = new Dictionary<string, StoredContact>();
        private int nextId = 1;

        private ContactStore()
        {
            string file = Environment.GetEnvironmentVariable("PHONE_CONTACTS");
            if (string.IsNullOrEmpty(file) || !global::System.IO.File.Exists(file)) return;
            foreach (string[] f in global::System.IO.File.ReadAllLines(file).Select(l => l.Split('|')).Where(f => f[0].Trim().Length > 0))
            {
                StoredContact contact = new StoredContact(this) { DisplayName = f[0].Trim() };
                IDictionary<string, object> properties = contact.GetPropertiesAsync().AsTask().Result;
                if (f.Length > 1 && f[1].Trim().Length > 0) properties[KnownContactProperties.Telephone] = f[1].Trim();
                if (f.Length > 2 && f[2].Trim().Length > 0) properties[KnownContactProperties.Email] = f[2].Trim();
                Save(contact);
            }
        }

        public ulong RevisionNumber { get; private set; }

        public static IAsyncOperation<ContactStore> CreateOrOpenAsync(ContactStoreSystemAccessMode access, ContactStoreApplicationAccessMode sharing)
        {
            return Task.FromResult(store).AsAsyncOperation();
        }

        public ContactQueryResult CreateContactQuery()
        {
            lock (contacts) return new ContactQueryResult(contacts.Values.ToList());
        }

        public IAsyncOperation<StoredContact> FindContactByIdAsync(string id)
        {
            StoredContact contact;
            lock (contacts) contacts.TryGetValue(id ?? string.Empty, out contact);
            return Task.FromResult(contact).AsAsyncOperation();
        }

        public IAsyncAction DeleteContactAsync(string id)
        {
            lock (contacts)
            {
                if (id == null || !contacts.Remove(id)) throw new ArgumentException("No contact has the id " + id + ".", "id");
                RevisionNumber++;
            }
            return Task.CompletedTask.AsAsyncAction();
        }

        public IAsyncAction DeleteAsync()
        {
            lock (contacts)
            {
                contacts.Clear();
                RevisionNumber++;
            }
            return Task.CompletedTask.AsAsyncAction();
        }

        internal void Save(StoredContact contact)
        {
            lock (contacts)
            {
                if (contact.Id == null) contact.Id = (nextId++).ToString();
                contacts[contact.Id] = contact;
                RevisionNumber++;
            }
        }
    }
}
