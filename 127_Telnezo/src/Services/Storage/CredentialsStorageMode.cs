/*
 * Lists four credential storage modes; None is zero, so it is the default value.
 */
namespace Telnezo.Services.Storage
{
    public enum CredentialsStorageMode { None, UserName, UserNamePassword, Facebook }

}
