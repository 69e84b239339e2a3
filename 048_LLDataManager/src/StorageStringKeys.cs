namespace LLDataManager
{
    /// <summary>
    /// The names that WPStorageProvider keeps the app's state under: settings keys, the keys inside
    /// their small dictionaries, and the suffixes of per-account keys and files.
    /// </summary>
    public static class StorageStringKeys
    {
        public const string firstTime = "firstTime";
        public const string firsttimerun = "firsttimerun";
        public const string applaunchtimecomposite = "_applaunchtimecomposite";
        public const string Located_txt = "_Located.txt";
        public const string AssetRenameInfo_txt = "_AssetRenameInfo.txt";
        public const string ImageData_txt = "_ImageData.txt";
        public const string RenameNotifyTime = "RenameNotifyTime";
        public const string ParentAccountNumber = "ParentAccountNumber";
        public const string AccountCredential = "AccountCredential";
        public const string LastLogin = "LastLogin";
        public const string ApiURL = "ApiURL";
        public const string LoggedOut = "LoggedOut";
        public const string signupdetails = "signupdetails";
        public const string _maptype = "_maptype";

        public const string year = "year";
        public const string month = "month";
        public const string day = "day";
        public const string hour = "hour";
        public const string minutes = "minutes";
        public const string second = "second";
        public const string millisecond = "millisecond";
        public const string kind = "kind";
        public const string assetId = "assetId";
        public const string lat = "lat";
        public const string lng = "lng";
        public const string number = "number";
        public const string user = "user";
        public const string pass = "pass";
        public const string type = "type";
        public const string maptype = "maptype";
        public const string url = "url";
        public const string value = "value";
    }
}
