/*
 * Enumerates the server states as int-backed codes.
 */
namespace libnca
{
    public enum eServerStatus : int
    {
        /// <summary>
        /// Zero, so an uninitialized eServerStatus value reads as invalid.
        /// </summary>
        NCAStatusInvalid = 0,
        NCAStatusNotAuthorized,
        NCAStatusRunning,
        NCAStatusConnected,
        NCAStatusNotConnected,
        NCAStatusNeedUpdate,
        NCAStatusUnknownUser,
        NCAStatusUnknown
    }

}
