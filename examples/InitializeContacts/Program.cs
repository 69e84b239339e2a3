// The preset contacts as the initializer reads them: `PHONE_PRESET_CONTACTS=presets.xml PHONE_CONTACTS=contacts.txt
// dotnet run --project examples/InitializeContacts` prints each preset entry of the configuration, and the vCard of
// each one that the phone's contacts do not already hold (those that exist are skipped).
using System;
using Nokia.Application.InitializeContacts;

namespace InitializeContacts.Example
{
    public static class Program
    {
        public static void Main()
        {
            ContactsPhonebookEntries entries = new TestPhoneBook().getPhonebookEntries();
            for (int i = 0; i < entries.getCount(); i++)
            {
                if (entries.GetEntry(i).Exists)
                {
                    Console.WriteLine(entries.getVcardTitle(i) + ": " + entries.getVcardName(i) + " exists, skipped");
                }
                else
                {
                    Console.WriteLine(entries.getVcardTitle(i) + ": add");
                    Console.Write(entries.getVcard(i));
                }
            }
        }
    }
}
