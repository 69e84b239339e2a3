// Stand-in for the phone's Windows.Phone.PersonalInformation.ContactStoreSystemAccessMode (Windows Runtime).
namespace Windows.Phone.PersonalInformation
{
    public enum ContactStoreSystemAccessMode
    {
        ReadOnly = 0,
        ReadWrite = 1
    }
}
