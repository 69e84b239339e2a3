// Stands in for the account sign-in SDK's ServerUrl: which account service environment (none is called here).
namespace Nokia.Noa.Sdk
{
    public enum ServerUrl
    {
        Production,
        PROD9X,
        Qa,
        Integration
    }
}
