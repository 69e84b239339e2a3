/*
 * Result codes: -1 for error, 0 for OK, and positive values name kinds of info.
 */
namespace winphone_csi_lib.com.prirovel.lib.mobidrm
{
    internal enum Drm_Constants
    {
        ERROR = -1,
        OK = 0,
        NEW_KEY = 1,
        LICENSE_INFO = 2,
        CONTENT_INFO = 3,
    }
}
