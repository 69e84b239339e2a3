// Stands in for the phone's Microsoft.Phone.BackgroundTransfer.TransferPreferences (Microsoft.Phone.dll).
namespace Microsoft.Phone.BackgroundTransfer
{
    public enum TransferPreferences
    {
        None = 0,
        AllowCellular = 1,
        AllowBattery = 2,
        AllowCellularAndBattery = 3
    }
}
