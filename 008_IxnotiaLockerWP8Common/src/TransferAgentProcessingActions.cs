/*
 * Names transfer agent processing steps; implicit values run from zero in declared order.
 */
namespace Ixnotia.Locker.WP8.Common
{
    public enum TransferAgentProcessingActions
    {
        InitializeTransferFile,
        TransferFile,
        RealizeCameraRollFiles,
        ProcessCameraRollFiles
    }
}
