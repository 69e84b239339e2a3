// Stands in for the phone's Microsoft.Phone.Info.UserExtendedProperties (Microsoft.Phone.dll): the host
// has no signed-in user, so the anonymous id is absent.
namespace Microsoft.Phone.Info
{
    public static class UserExtendedProperties
    {
        public static object GetValue(string propertyName)
        {
            return null;
        }
    }
}
