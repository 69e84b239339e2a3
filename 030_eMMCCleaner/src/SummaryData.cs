/*
 * Declares the analytics callback delegate and three enumerations: refresh kinds, storage
 * categories and button targets. Each member has an explicit number, so each member keeps a fixed
 * integer value.
 */
namespace eMMCCleaner
{
    public delegate void HandleSendCompleteHandler(Nokia.Analytics.AnalyticsSendStatusArgs e);

    internal enum RefreshType
    {
        Primary = 0,
        Temp = 1,
        Maps = 2
    }

    public enum StorageItem
    {
        Apps = 0,
        Maps = 1,
        TempFiles = 2,

        /// <summary>
        /// The _v1 members sit between TempFiles and the finer categories, so Photos is 5, not 3.
        /// </summary>
        Photos_v1 = 3,
        MusicAndVideo_v1 = 4,

        Photos = 5,
        Music = 6,
        Videos = 7,
        OfficeDocs = 8,
        EmailAndContacts = 9,
        Ringtones = 10,
        System = 11,
        Other = 12
    }

    public enum ButtonTarget
    {
        NONE = 0,

        // Summary view
        AppDetails = 1,
        ChangeMapsLocation = 2,

        // Apps page
        MapsDownloader = 3,
        
        // Temp Page
        ClearTempfiles = 4
    }

}
