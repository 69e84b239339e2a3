/*
 * Declares one asynchronous call that returns the phone's contacts as a list of Contact objects.
 */
using System.Collections.Generic;
using Microsoft.Phone.UserData;
using System.Threading.Tasks;

namespace Telnezo.Services.Contacts
{
    public interface IContactsService
    {
        Task<List<Contact>> GetPhoneContacts();
    }
}
