/*
 * Warning identifiers; LAST equals the number of entries before it.
 */
namespace winphone_csi_lib.com.prirovel.client.sys.util
{
    public enum warning_id
    {
        alert_depricate,
        device_macaddr,
        LAST,
    }
}
