// Stands in for the account sign-in SDK's TokenState: whether the account's token can be used.
namespace Nokia.Noa.Sdk
{
    public enum TokenState
    {
        Valid,
        Invalid
    }
}
