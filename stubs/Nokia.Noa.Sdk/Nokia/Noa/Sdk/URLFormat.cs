// Stands in for the account sign-in SDK's URLFormat: the form of the service links asked for.
namespace Nokia.Noa.Sdk
{
    public enum URLFormat
    {
        WEB,
        MOBILE
    }
}
