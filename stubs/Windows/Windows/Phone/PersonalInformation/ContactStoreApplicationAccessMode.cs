// Stand-in for the phone's Windows.Phone.PersonalInformation.ContactStoreApplicationAccessMode (Windows Runtime).
namespace Windows.Phone.PersonalInformation
{
    public enum ContactStoreApplicationAccessMode
    {
        LimitedReadOnly = 0,
        ReadOnly = 1
    }
}
