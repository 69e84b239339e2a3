// Stands in for the account sign-in SDK's SignOutResponseHandler.
namespace Nokia.Noa.Sdk.Interface
{
    public delegate void SignOutResponseHandler(ErrorStatus status);
}
