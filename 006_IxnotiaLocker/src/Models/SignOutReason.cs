/*
 * Sign-out reasons; None is zero and the default argument of ILockerApp's sign-out methods.
 */
namespace Ixnotia.Locker.Models 
{
    public enum SignOutReason
    {
        None,
        AccountCancelled,
        CancelledConfirmIdentity,
        AtsTokenRequested,
        UserNotRemembered
    }
}
