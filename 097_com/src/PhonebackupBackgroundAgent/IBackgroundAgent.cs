/*
 * Names consecutive integer codes starting at 0x1000 that describe a background sync or suspend
 * outcome. The resources interface documents that one of these codes is passed as the int source
 * of UpdateNotification, which then decides how the tile and badge are updated.
 */
using System.IO.IsolatedStorage;
using Windows.Storage;
using com.tortatra.backgroundagent;


namespace PhonebackupBackgroundAgent
{
    public enum IBackgroundAgent
    {
        /// <summary>
        /// Sync Error => display (X) with sync Rid
        /// </summary>
        SOURCE_SYNC_ERROR = 0x1000,
        /// <summary>
        /// Sync Suspended => display (X) with sync Rid
        /// </summary>
        SOURCE_SYNC_SUSPENDED = 0x1001,
        /// <summary>
        /// Sync Success => display (V) with sync Rid perhaps ?
        /// </summary>
        SOURCE_SYNC_SUCCESS = 0x1002,
        /// <summary>
        /// BA Suspend after 30s but the phonebackup engine is not in pending state (e.g. encryption is ongoing). Then the native code shouldn't set the 
        /// ExitState RestartAgent (BA should be restarted only if FETE is sent). 
        /// </summary>
        CPT_SUSPEND_BA_REACH = 0x1003,

        TILE_DEFAULT = 0x1004
    }
}
