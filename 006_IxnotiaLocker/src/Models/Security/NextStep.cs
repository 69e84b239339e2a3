/*
 * Next-step values; None is zero, so it is the default of the type.
 */
namespace Ixnotia.Locker.Models.Security
{
    public enum NextStep
    {
        None,
        TreatTc,
        CreateUser,
        AddSub,
        Complete,
        UpdateAdditionalInfo,
        ValidateEmailUserId
    }
}
