// Stands in for the phone's Microsoft.Phone.BackgroundTransfer.TransferStatus (Microsoft.Phone.dll).
namespace Microsoft.Phone.BackgroundTransfer
{
    public enum TransferStatus
    {
        None = 0,
        Transferring = 1,
        Waiting = 2,
        WaitingForWiFi = 3,
        WaitingForExternalPower = 4,
        WaitingForExternalPowerDueToBatterySaverMode = 5,
        WaitingForNonVoiceBlockingNetwork = 6,
        Paused = 7,
        Completed = 8,
        Unknown = 9
    }
}
