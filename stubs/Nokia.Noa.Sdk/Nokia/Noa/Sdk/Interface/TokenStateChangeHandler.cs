// Stands in for the account sign-in SDK's TokenStateChangeHandler.
namespace Nokia.Noa.Sdk.Interface
{
    public delegate void TokenStateChangeHandler(TokenState state);
}
