// Stands in for the native Nokia.SpamFilter.Win32Prt component's value types: what its file calls answer, and the
// records of its files (settings, blocked calls and messages, last keyword update) that the caller fills in.
namespace Nokia.SpamFilter.Win32Prt
{
    public enum TxtFileType
    {
        TXTFILE_BLOCKEDCALL,
        TXTFILE_BLOCKEDMESSAGE,
        TXTFILE_BLACKLIST,
        TXTFILE_WHITELIST,
        TXTFILE_ALLOWLIST,
        TXTFILE_SETTINGS,
        TXTFILE_LASTUPDATE
    }

    public class FileOperationResult
    {
        public bool Success;
        public int LastError;
        public string Content;
    }

    public class TxtFileOperationResult
    {
        public bool Success;
    }

    public class FileAttributeResult
    {
        public bool Success;
        public int Year, Month, Day, Hour, Minute, Second, Millisecond;
        public long FileSize;
    }

    public class TileFileOperationResult
    {
        public bool Success;
        public int BlockedCallCount;
        public int BlockedMessageCount;
    }

    public class NumberListFileResult
    {
        public bool Success;
        /// <summary>The list's numbers, separated by ';'.</summary>
        public string callNumber;
    }

    public class SettingsFileData
    {
        public bool ShowNotification, EnableAutoUpdate, EnableBlacklistFilter, EnableKeywordsFilter, EnablePrivateFilter,
            EnableUnknownFilter, EnableLivetile, PrivacyHasBeenRead, EnableAllowlistFilter, Enableschedule,
            EnableScheduleRecurrence, CheckBoxHasBeenChecked;
        public string LatestKeywordUpdateTime, ScheduleStartTime, ScheduleEndTime;
    }

    public class SettingsFileResult : SettingsFileData
    {
        public bool Success;
    }

    public class BlockCallFileData
    {
        public string callNumber;
        public int CallType;
        public int Year, Month, Day, Hour, Minute, Second, Millisecond;
    }

    public class BlockCallFileResult : BlockCallFileData
    {
        public bool Success;
        /// <summary>The read failed at the end of the file.</summary>
        public bool TXTEOF;
    }

    public class BlockMessageFileData : BlockCallFileData
    {
        public string messageContent;
    }

    public class BlockMessageFileResult : BlockMessageFileData
    {
        public bool Success;
        public bool TXTEOF;
    }

    public class LastUpdateFileData
    {
        public string LatestKeywordUpdateTime;
    }

    public class LastUpdateFileResult : LastUpdateFileData
    {
        public bool Success;
    }
}
