/*
 * Names transfer agent error states; their implicit values start at zero.
 */
namespace Ixnotia.Locker.WP8.Common
{
    public enum TransferAgentErrorStates
    {
        Retrying,
        FileNotFound,
        DownloadRoomRejected,
        DownloadFileSizeMistmatch
    }
}
