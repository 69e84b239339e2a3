// Stand-in for the phone's Windows.Phone.PersonalInformation.KnownContactProperties (Windows Runtime): the
// names of a stored contact's properties.
namespace Windows.Phone.PersonalInformation
{
    public static class KnownContactProperties
    {
        public static string DisplayName { get { return "DisplayName"; } }
        public static string MobileTelephone { get { return "MobileTelephone"; } }
        public static string WorkTelephone { get { return "WorkTelephone"; } }
        public static string Telephone { get { return "Telephone"; } }
        public static string Email { get { return "Email"; } }
    }
}
