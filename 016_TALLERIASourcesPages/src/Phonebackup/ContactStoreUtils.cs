namespace Phonebackup
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Windows.Phone.PersonalInformation;

    /// <summary>
    /// The app's contact store: the contacts that the sync engine backs up and restores.
    /// </summary>
    public class ContactStoreUtils
    {
        public ContactStore getStore()
        {
            return ContactStore.CreateOrOpenAsync(ContactStoreSystemAccessMode.ReadWrite, ContactStoreApplicationAccessMode.ReadOnly).AsTask().Result;
        }

        /// <summary>Creates the store if it is not there yet; true when it is open.</summary>
        public bool CreateStore()
        {
            return getStore() != null;
        }

        /// <summary>Deletes the store with all its contacts; true when it is gone.</summary>
        public bool DeleteStore(ContactStore a_Store)
        {
            if (a_Store == null) return false;
            a_Store.DeleteAsync().AsTask().Wait();
            return true;
        }

        public int GetContactCount()
        {
            return getStore().CreateContactQuery().GetContactsAsync().AsTask().Result.Count;
        }

        /// <summary>The store's revision, which each change to a contact raises.</summary>
        public ulong getRevisionNumberChange()
        {
            return getStore().RevisionNumber;
        }

        public async Task<bool> DeleteAllContacts()
        {
            ContactStore store = getStore();
            IReadOnlyList<StoredContact> contacts = await store.CreateContactQuery().GetContactsAsync();
            foreach (StoredContact contact in contacts)
            {
                await store.DeleteContactAsync(contact.Id);
            }
            return true;
        }
    }
}
