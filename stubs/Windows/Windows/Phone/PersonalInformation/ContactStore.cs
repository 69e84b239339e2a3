// Stand-in for the phone's Windows.Phone.PersonalInformation.ContactStore (Windows Runtime): the app's own
// contacts, kept for the run. Every change raises RevisionNumber.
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
