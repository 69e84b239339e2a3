// Stands in for the phone's Microsoft.Phone.UserData.FilterKind (Microsoft.Phone.dll).
namespace Microsoft.Phone.UserData
{
    public enum FilterKind
    {
        None = 0,
        PinnedToStart = 1,
        EmailAddress = 2,
        PhoneNumber = 3,
        DisplayName = 4,
        Identifier = 5
    }
}
