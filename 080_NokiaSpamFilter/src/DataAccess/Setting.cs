/*
 * Describes one spam filter setting as an enum item paired with a string value. SettingItem
 * numbers its items 0 to 15 with no gaps. SettingsKeyStr holds sixteen names in the same order, so
 * casting an item to int and indexing the array gives its text key. For example,
 * EnableUnknownFilter (5) gives "EnableUnknownFilter".
 */
namespace Nokia.SpamFilter.DataAccess
{
    /// <summary>
    ///  spam filter setting class
    /// </summary>
    public class Setting
    {

        /// <summary>
        /// The numeric values must stay contiguous from 0 and match positions in SettingsKeyStr.
        /// Renumbering or inserting an item without changing the array shifts the key of every
        /// later item.
        /// </summary>
        public enum SettingItem
        {
            //The spam filter notification switch
            ShowNotification = 0,
            //Auto update switch
            EnableAutoUpdate = 1,

            EnableBlacklistFilter = 2,
            EnableKeywordsFilter = 3,
            EnablePrivateFilter = 4,
            EnableUnknownFilter = 5,

            EnableLivetile = 6,
            LatestKeywordsUpdateTime = 7,
            PrivacyHasBeenRead = 8,
            EnablelistpickerStatus = 9,
            EnableAllowlistFilter = 10,
            Enableschedule = 11,
            EnableScheduleRecurrence = 12,
            ScheduleStartTime = 13,
            ScheduleEndTime = 14,
            CheckBoxHasBeenChecked = 15
        };

        /// <summary>
        /// Entry i names the item whose value is i, so the array length must equal the number of
        /// items, which is 16 here. A new item needs its string placed at the matching position.
        /// </summary>
        public static readonly string[] SettingsKeyStr = new string[] {
                                                            "ShowNotification",
                                                            "EnableAutoUpdate",
                                                            "EnableBlacklistFilter",
                                                            "EnableKeywordsFilter",
                                                            "EnablePrivateFilter",
                                                            "EnableUnknownFilter",
                                                            "EnableLivetile",
                                                            "LatestKeywordsUpdateTime",
                                                            "PrivacyHasBeenRead",
                                                            "EnablelistpickerStatus",
                                                            "EnableAllowlistFilter",
                                                            "Enableschedule",
                                                            "EnableScheduleRecurrence",
                                                            "ScheduleStartTime",
                                                            "ScheduleEndTime",
                                                            "CheckBoxHasBeenChecked"
                                                       };


        /// <summary>
        /// Get or set setting name 
        /// </summary>
        public SettingItem SettingName { get; set; }

        /// <summary>
        /// Get or set setting value
        /// </summary>
        public string SettingValue { get; set; }
    }
}
