/*
 * Two ways identity confirmation can be met: by token or by reauthentication.
 */
namespace Ixnotia.Locker.Models
{
    public enum ConfirmIdentityRequirement
    {
        Token,
        Reauthenticate
    }
}
