/*
 * User status values, with None as zero and therefore the default.
 */
namespace Ixnotia.Locker.Models.Security
{
    public enum UserStatus
    {
        None,
        Active,
        Cancelled,
        Suspended,
        NotExist,
        NonExist,
        Pending
    }
}
