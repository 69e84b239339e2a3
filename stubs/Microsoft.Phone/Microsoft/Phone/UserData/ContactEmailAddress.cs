// Stands in for the phone's Microsoft.Phone.UserData.ContactEmailAddress (Microsoft.Phone.dll).
namespace Microsoft.Phone.UserData
{
    public sealed class ContactEmailAddress
    {
        public string EmailAddress { get; internal set; }
    }
}
