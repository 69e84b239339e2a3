// Stands in for the phone's Microsoft.Phone.UserData.ContactPhoneNumber (Microsoft.Phone.dll).
namespace Microsoft.Phone.UserData
{
    public sealed class ContactPhoneNumber
    {
        public string PhoneNumber { get; internal set; }
    }
}
