// Stand-in for the phone's Windows.ApplicationModel.Contacts.ContactFieldType (Windows Runtime); present so
// the parts' using directive for this namespace resolves.
namespace Windows.ApplicationModel.Contacts
{
    public enum ContactFieldType
    {
        Email = 0,
        PhoneNumber = 1,
        Location = 2,
        InstantMessage = 3,
        Custom = 4
    }
}
