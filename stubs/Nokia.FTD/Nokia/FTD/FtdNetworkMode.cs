// Stands in for the phone's native field-test bridge: the modem's network modes, as bits (2G 2, 3G 4, 4G 8); a mode
// of several radios is their sum, automatic all three. Each value has the two names the callers use.
namespace Nokia.FTD
{
    public enum FtdNetworkMode : uint
    {
        FtdNetworkModeNone = 0,
        FtdNetworkModeGSM = 2,
        FtdNetworkModeWCDMA = 4,
        FtdNetworkModeGSMWCDMA = 6,
        FtdNetworkModeLTE = 8,
        FtdNetworkModeLTEGSM = 10,
        FtdNetworkModeLTEWCDMA = 12,
        FTD_NETWORK_MODE_2G_ONLY = FtdNetworkModeGSM,
        FTD_NETWORK_MODE_3G_ONLY = FtdNetworkModeWCDMA,
        FTD_NETWORK_MODE_2G_3G_AUTOMATIC = FtdNetworkModeGSMWCDMA,
        FTD_NETWORK_MODE_4G_ONLY = FtdNetworkModeLTE,
        FTD_NETWORK_MODE_4G_2G_AUTOMATIC = FtdNetworkModeLTEGSM,
        FTD_NETWORK_MODE_3G_4G_AUTOMATIC = FtdNetworkModeLTEWCDMA,
        FTD_NETWORK_MODE_AUTOMATIC = 14
    }
}
