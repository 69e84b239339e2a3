/*
 * Four credential storage choices numbered zero to three; default value is None.
 */
namespace Telnezo.Api.Cache
{
    public enum CredentialsStorageMode
    {
        None = 0,
        UserName = 1,
        UserNamePassword = 2,
        Facebook = 3,
    }
}
