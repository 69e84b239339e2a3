// Stands in for the account sign-in SDK's RetrieveNokiaUrlsResponseHandler.
namespace Nokia.Noa.Sdk.Interface
{
    public delegate void RetrieveNokiaUrlsResponseHandler(ErrorStatus status, NokiaUrls urls);
}
