/*
 * Defines named integer keys, each a distinct multiple of 0x1000, with zero as UNKNOWN.
 */
namespace com.tortatra.service.phonebackupClient
{
    public enum ConfigurationParameterKeys
    {
        /// <summary>
        /// Zero is also the default value of any unset field of this enum.
        /// </summary>
        UNKNOWN = 0,
        LOG_HTTP_PACKET = 0x1000,
        FIRST_VERSION_BACKGROUND_CLIENT = 0x2000,
        SYNC_URL = 0x3000,
        SYNC_URL_WIFI = 0x4000,
        UPGRADE_VERSION_FOR_IXNOTIA = 0x5000,
        DEBUGMODE_CONFIG_PARAM = 0x6000
    }
}
