// Stands in for the account sign-in SDK's NoAUIType: the account screens the SDK can show.
namespace Nokia.Noa.Sdk
{
    public enum NoAUIType
    {
        NOAUI_NOKIA_SIGNIN,
        SignInDuringPending,
        AccountCreation,
        AccountManagement
    }
}
