/*
 * Holds two integer settings, AutoDownloadDays and AutoDeleteDays, as public fields.
 */
namespace FenreVo.Model.Shared
{
    public class SettingsInfo
    {
        public int AutoDownloadDays;
        public int AutoDeleteDays;
    }
}
