// Stands in for the phone's Microsoft.Phone.Shell.DeactivationReason (Microsoft.Phone.dll).
namespace Microsoft.Phone.Shell
{
    public enum DeactivationReason
    {
        ApplicationAction = 0,
        PowerSavingModeOn = 1,
        ResourcesUnavailable = 2,
        UserAction = 3
    }
}
