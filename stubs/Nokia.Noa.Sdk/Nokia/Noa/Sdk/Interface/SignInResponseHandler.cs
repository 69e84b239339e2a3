// Stands in for the account sign-in SDK's SignInResponseHandler.
namespace Nokia.Noa.Sdk.Interface
{
    public delegate void SignInResponseHandler(ErrorStatus status, IAccount account);
}
