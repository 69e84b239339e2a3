/*
 * Declares shared enums for provider identifiers and named display resolution categories.
 */
namespace Common
{
    public enum ProviderID
    {
        LockInfo,
    }


    public enum Resolutions
    {
        WVGA,
        WXGA,
        FullHD,
        HD720p
    }

};
