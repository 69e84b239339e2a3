// Stands in for the account sign-in SDK's ErrorStatus: the outcome of a request. The SDK's versions named success
// None, ERROR_NONE and AccountSuccess; all are the one success code, 600.
namespace Nokia.Noa.Sdk
{
    public enum ErrorStatus
    {
        None = 600,
        ERROR_NONE = 600,
        AccountSuccess = 600,
        UIStatusAccountSyncSuccess = 601,
        AccountExpire = 700,
        AccountIdle,
        AccountLocked,
        PendingEmailAddressValidation,
        PendingMobileNumberValidation,
        NoAccountError,
        NetworkError,
        NetworkTimeOutError,
        SystemError,
        ERROR_ACCOUNTPROVIDER_COMPONENT_INIT_FAILED,
        ERROR_HTTP_UNAUTHORIZED,
        ERROR_NOAUTH_USER_AUTHENTICATION_IN_PROGRESS,
        ERROR_NOAUTH_WEBVIEW_UNAVAILABLE,
        ERROR_SERVER_TOKEN_CREATION_MINIMUM_DURATION,
        ERROR_SERVER_TOKEN_RETRIEVAL_REQUEST_CHANGE_FAILED
    }
}
