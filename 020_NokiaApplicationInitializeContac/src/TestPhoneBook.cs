/*
 * Reads the initializer configuration through ContactsInitializer, then builds
 * ContactsPhonebookEntries, whose constructor does all the loading and searching. Any exception
 * there is swallowed, in which case getPhonebookEntries returns null.
 */
using System;
using ContactsInitializerConfiguration;

namespace Nokia.Application.InitializeContacts
{
    public class TestPhoneBook
    {
        ContactsPhonebookEntries pbe;

        public TestPhoneBook()
        {
            ContactsInitializer o = new ContactsInitializer();
            o.ReadConfiguration();
            try
            {
                pbe = new ContactsPhonebookEntries();
            }
            catch (Exception)
            {
            	
            }
        }

        public ContactsPhonebookEntries getPhonebookEntries()
        {
            return pbe;
        }
    }
}
