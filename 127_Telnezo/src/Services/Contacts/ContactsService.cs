using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Phone.UserData;
using Telnezo.Resources;

namespace Telnezo.Services.Contacts
{
    /// <summary>
    /// Contains the functionality for loading contacts from the device.
    /// </summary>
    public class ContactsService : IContactsService
    {
        /// <summary>
        /// Starts an asynchronous operation to retrieve the contacts from the device.
        /// </summary>
        /// <returns>The contacts.</returns>
        public Task<List<Contact>> GetPhoneContacts()
        {
            // Wraps the event-based contact search in a task that completes when SearchCompleted
            // fires.
            var contactsSource = new TaskCompletionSource<List<Contact>>();

            var contacts = new Microsoft.Phone.UserData.Contacts();
            contacts.SearchCompleted += (sender, e) =>
                contactsSource.SetResult(e.Results.ToList());

            // An empty filter with DisplayName returns every contact. The handler is attached
            // before the search starts so the result is not missed.
            contacts.SearchAsync(string.Empty, FilterKind.DisplayName, null);
            return contactsSource.Task;
        }
    }
}
