// Stand-in for the phone's Windows.Phone.PersonalInformation.Provisioning.ContactPartnerProvisioningManager
// (Windows Runtime); present so the parts' using directive for this namespace resolves.
namespace Windows.Phone.PersonalInformation.Provisioning
{
    public static class ContactPartnerProvisioningManager
    {
    }
}
