/*
 * Three operation kinds for email entries: INSERT, UPDATE and DELETE.
 */
namespace Ixnotia.Locker.Models.Account
{
    public enum EmailOperation
    {
        INSERT,
        UPDATE,
        DELETE
    }
}
