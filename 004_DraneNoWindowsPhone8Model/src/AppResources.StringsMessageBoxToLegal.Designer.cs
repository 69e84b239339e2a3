namespace DraneNo.WindowsPhone8.Model {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Nachschlagen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    public partial class AppResources : global::System.ComponentModel.INotifyPropertyChanged {

        public static string MESSAGEBOX_DeletedUser {
            get {
                return ResourceManager.GetString("MESSAGEBOX_DeletedUser", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_DeletedUserHeader {
            get {
                return ResourceManager.GetString("MESSAGEBOX_DeletedUserHeader", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_EmailAddressRegisteredHeader {
            get {
                return ResourceManager.GetString("MESSAGEBOX_EmailAddressRegisteredHeader", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_EmailAdressRegistered {
            get {
                return ResourceManager.GetString("MESSAGEBOX_EmailAdressRegistered", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_InvalidCredentials {
            get {
                return ResourceManager.GetString("MESSAGEBOX_InvalidCredentials", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_InvalidCredentialsHeader {
            get {
                return ResourceManager.GetString("MESSAGEBOX_InvalidCredentialsHeader", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_InvalidEmailFormat {
            get {
                return ResourceManager.GetString("MESSAGEBOX_InvalidEmailFormat", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_InvalidEmailFormatHeader {
            get {
                return ResourceManager.GetString("MESSAGEBOX_InvalidEmailFormatHeader", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_InvalideUserName {
            get {
                return ResourceManager.GetString("MESSAGEBOX_InvalideUserName", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_InvalideUserNameHeader {
            get {
                return ResourceManager.GetString("MESSAGEBOX_InvalideUserNameHeader", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_InvalidPassword {
            get {
                return ResourceManager.GetString("MESSAGEBOX_InvalidPassword", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_InvalidPasswordHeader {
            get {
                return ResourceManager.GetString("MESSAGEBOX_InvalidPasswordHeader", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_Network {
            get {
                return ResourceManager.GetString("MESSAGEBOX_Network", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_NetworkHeader {
            get {
                return ResourceManager.GetString("MESSAGEBOX_NetworkHeader", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_Save {
            get {
                return ResourceManager.GetString("MESSAGEBOX_Save", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_UnknownError {
            get {
                return ResourceManager.GetString("MESSAGEBOX_UnknownError", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_UnknownErrorHeader {
            get {
                return ResourceManager.GetString("MESSAGEBOX_UnknownErrorHeader", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_UsernameAlreadyExists {
            get {
                return ResourceManager.GetString("MESSAGEBOX_UsernameAlreadyExists", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string MESSAGEBOX_UsernameAlreadyExistsHeader {
            get {
                return ResourceManager.GetString("MESSAGEBOX_UsernameAlreadyExistsHeader", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string OWF_Start {
            get {
                return ResourceManager.GetString("OWF_Start", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PIVOT_Featured {
            get {
                return ResourceManager.GetString("PIVOT_Featured", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PIVOT_MyFeed {
            get {
                return ResourceManager.GetString("PIVOT_MyFeed", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PIVOT_Profile {
            get {
                return ResourceManager.GetString("PIVOT_Profile", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PIVOT_Spotlight {
            get {
                return ResourceManager.GetString("PIVOT_Spotlight", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_APPBAR_CreateList {
            get {
                return ResourceManager.GetString("PROFILE_APPBAR_CreateList", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_APPBAR_EditProfile {
            get {
                return ResourceManager.GetString("PROFILE_APPBAR_EditProfile", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_APPBAR_Follow {
            get {
                return ResourceManager.GetString("PROFILE_APPBAR_Follow", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_APPBAR_Followed {
            get {
                return ResourceManager.GetString("PROFILE_APPBAR_Followed", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_Inappropriate {
            get {
                return ResourceManager.GetString("PROFILE_Inappropriate", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_MoreFollowers {
            get {
                return ResourceManager.GetString("PROFILE_MoreFollowers", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_MoreFollowing {
            get {
                return ResourceManager.GetString("PROFILE_MoreFollowing", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_NoFollowed {
            get {
                return ResourceManager.GetString("PROFILE_NoFollowed", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_NoFollower {
            get {
                return ResourceManager.GetString("PROFILE_NoFollower", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_NoList {
            get {
                return ResourceManager.GetString("PROFILE_NoList", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_NumberOfFollowers {
            get {
                return ResourceManager.GetString("PROFILE_NumberOfFollowers", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_NumberOfFollowing {
            get {
                return ResourceManager.GetString("PROFILE_NumberOfFollowing", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_NumberOfLists {
            get {
                return ResourceManager.GetString("PROFILE_NumberOfLists", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_OneMoreFollower {
            get {
                return ResourceManager.GetString("PROFILE_OneMoreFollower", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_OneMoreFollowing {
            get {
                return ResourceManager.GetString("PROFILE_OneMoreFollowing", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_Section_Followers {
            get {
                return ResourceManager.GetString("PROFILE_Section_Followers", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_Section_Following {
            get {
                return ResourceManager.GetString("PROFILE_Section_Following", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_Section_Lists {
            get {
                return ResourceManager.GetString("PROFILE_Section_Lists", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PROFILE_SetDescription {
            get {
                return ResourceManager.GetString("PROFILE_SetDescription", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PSETTINGS_Avatar {
            get {
                return ResourceManager.GetString("PSETTINGS_Avatar", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PSETTINGS_CoverImage {
            get {
                return ResourceManager.GetString("PSETTINGS_CoverImage", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PSETTINGS_Description {
            get {
                return ResourceManager.GetString("PSETTINGS_Description", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PSETTINGS_DisplayName {
            get {
                return ResourceManager.GetString("PSETTINGS_DisplayName", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PSETTINGS_Save {
            get {
                return ResourceManager.GetString("PSETTINGS_Save", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PSETTINGS_TapHereToChange {
            get {
                return ResourceManager.GetString("PSETTINGS_TapHereToChange", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string PSETTINGS_Title {
            get {
                return ResourceManager.GetString("PSETTINGS_Title", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string REGISTRATION_Complete {
            get {
                return ResourceManager.GetString("REGISTRATION_Complete", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string REGISTRATION_CompleteYourProfile {
            get {
                return ResourceManager.GetString("REGISTRATION_CompleteYourProfile", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string REGISTRATION_FillInYourProfile {
            get {
                return ResourceManager.GetString("REGISTRATION_FillInYourProfile", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string ResourceFlowDirection {
            get {
                return ResourceManager.GetString("ResourceFlowDirection", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string ResourceLanguage {
            get {
                return ResourceManager.GetString("ResourceLanguage", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SEARCHSUGGEST_Design {
            get {
                return ResourceManager.GetString("SEARCHSUGGEST_Design", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SEARCHSUGGEST_Discover {
            get {
                return ResourceManager.GetString("SEARCHSUGGEST_Discover", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SEARCHSUGGEST_Games {
            get {
                return ResourceManager.GetString("SEARCHSUGGEST_Games", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SEARCHSUGGEST_Music {
            get {
                return ResourceManager.GetString("SEARCHSUGGEST_Music", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SEARCHSUGGEST_Social {
            get {
                return ResourceManager.GetString("SEARCHSUGGEST_Social", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SEARCHSUGGEST_Travel {
            get {
                return ResourceManager.GetString("SEARCHSUGGEST_Travel", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SEARCHSUGGEST_Travelling {
            get {
                return ResourceManager.GetString("SEARCHSUGGEST_Travelling", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SEARCH_NoResults {
            get {
                return ResourceManager.GetString("SEARCH_NoResults", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SEARCH_Pivot_AppLists {
            get {
                return ResourceManager.GetString("SEARCH_Pivot_AppLists", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SEARCH_Pivot_Apps {
            get {
                return ResourceManager.GetString("SEARCH_Pivot_Apps", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SEARCH_Pivot_Users {
            get {
                return ResourceManager.GetString("SEARCH_Pivot_Users", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SEARCH_Suggestions {
            get {
                return ResourceManager.GetString("SEARCH_Suggestions", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SETTINGS_Title {
            get {
                return ResourceManager.GetString("SETTINGS_Title", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SETTINGS_TurnLockScreenOn {
            get {
                return ResourceManager.GetString("SETTINGS_TurnLockScreenOn", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SETTINGS_UrnLockScreenOff_AS {
            get {
                return ResourceManager.GetString("SETTINGS_UrnLockScreenOff_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_APPLIST_MessageLink_AS {
            get {
                return ResourceManager.GetString("SHARE_APPLIST_MessageLink_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_APPLIST_MessageLink_V2 {
            get {
                return ResourceManager.GetString("SHARE_APPLIST_MessageLink_V2", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_APPLIST_Message_AS {
            get {
                return ResourceManager.GetString("SHARE_APPLIST_Message_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_APPLIST_Title {
            get {
                return ResourceManager.GetString("SHARE_APPLIST_Title", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_APP_MessageLink_AS {
            get {
                return ResourceManager.GetString("SHARE_APP_MessageLink_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_APP_MessageLink_V2 {
            get {
                return ResourceManager.GetString("SHARE_APP_MessageLink_V2", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_APP_Message_AS {
            get {
                return ResourceManager.GetString("SHARE_APP_Message_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_APP_Title {
            get {
                return ResourceManager.GetString("SHARE_APP_Title", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_Email {
            get {
                return ResourceManager.GetString("SHARE_Email", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_Message {
            get {
                return ResourceManager.GetString("SHARE_Message", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_Messaging {
            get {
                return ResourceManager.GetString("SHARE_Messaging", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_NFC {
            get {
                return ResourceManager.GetString("SHARE_NFC", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_NFC_Header {
            get {
                return ResourceManager.GetString("SHARE_NFC_Header", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_NFC_Header_Upper {
            get {
                return ResourceManager.GetString("SHARE_NFC_Header_Upper", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_NFC_V2 {
            get {
                return ResourceManager.GetString("SHARE_NFC_V2", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_SocialNetworks {
            get {
                return ResourceManager.GetString("SHARE_SocialNetworks", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_TapAndShare {
            get {
                return ResourceManager.GetString("SHARE_TapAndShare", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_TapPlusSend {
            get {
                return ResourceManager.GetString("SHARE_TapPlusSend", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_Title {
            get {
                return ResourceManager.GetString("SHARE_Title", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_Title_Upper {
            get {
                return ResourceManager.GetString("SHARE_Title_Upper", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_USER_MessageLink_AS {
            get {
                return ResourceManager.GetString("SHARE_USER_MessageLink_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_USER_MessageLink_V2 {
            get {
                return ResourceManager.GetString("SHARE_USER_MessageLink_V2", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_USER_Message_AS {
            get {
                return ResourceManager.GetString("SHARE_USER_Message_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SHARE_USER_Title_AS {
            get {
                return ResourceManager.GetString("SHARE_USER_Title_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SRVR_LIST_AppsIDownloaded {
            get {
                return ResourceManager.GetString("SRVR_LIST_AppsIDownloaded", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SRVR_LIST_AppsILove {
            get {
                return ResourceManager.GetString("SRVR_LIST_AppsILove", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SRVR_LIST_AppsIUseDaily {
            get {
                return ResourceManager.GetString("SRVR_LIST_AppsIUseDaily", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string SRVR_LIST_WishList {
            get {
                return ResourceManager.GetString("SRVR_LIST_WishList", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string STORE_description1_AS {
            get {
                return ResourceManager.GetString("STORE_description1_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string STORE_description2 {
            get {
                return ResourceManager.GetString("STORE_description2", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string STORE_description3_AS {
            get {
                return ResourceManager.GetString("STORE_description3_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string STORE_description4 {
            get {
                return ResourceManager.GetString("STORE_description4", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string STORE_description5 {
            get {
                return ResourceManager.GetString("STORE_description5", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string STORE_description6 {
            get {
                return ResourceManager.GetString("STORE_description6", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string TITLE_App {
            get {
                return ResourceManager.GetString("TITLE_App", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string TITLE_AppList {
            get {
                return ResourceManager.GetString("TITLE_AppList", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string TITLE_FollowUsers {
            get {
                return ResourceManager.GetString("TITLE_FollowUsers", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string TITLE_TopFollowedUsers {
            get {
                return ResourceManager.GetString("TITLE_TopFollowedUsers", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string TITLE_TopListedApps {
            get {
                return ResourceManager.GetString("TITLE_TopListedApps", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string TITLE_TopThankedLists {
            get {
                return ResourceManager.GetString("TITLE_TopThankedLists", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string TITLE_User {
            get {
                return ResourceManager.GetString("TITLE_User", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string UNSUPPORTED_Content_AS {
            get {
                return ResourceManager.GetString("UNSUPPORTED_Content_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string UNSUPPORTED_Header {
            get {
                return ResourceManager.GetString("UNSUPPORTED_Header", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string UNSUPPORTED_Update {
            get {
                return ResourceManager.GetString("UNSUPPORTED_Update", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string UPPROFILE_Feature1 {
            get {
                return ResourceManager.GetString("UPPROFILE_Feature1", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string UPPROFILE_Feature2 {
            get {
                return ResourceManager.GetString("UPPROFILE_Feature2", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string UPPROFILE_Feature3 {
            get {
                return ResourceManager.GetString("UPPROFILE_Feature3", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string UPPROFILE_Feature4 {
            get {
                return ResourceManager.GetString("UPPROFILE_Feature4", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string UPROFILE_Already {
            get {
                return ResourceManager.GetString("UPROFILE_Already", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string UPROFILE_Forget {
            get {
                return ResourceManager.GetString("UPROFILE_Forget", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string UPROFILE_SignIn {
            get {
                return ResourceManager.GetString("UPROFILE_SignIn", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string UPROFILE_SignWithNoA {
            get {
                return ResourceManager.GetString("UPROFILE_SignWithNoA", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string UPROFILE_WelcomeText_AS {
            get {
                return ResourceManager.GetString("UPROFILE_WelcomeText_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string UWF_Title {
            get {
                return ResourceManager.GetString("UWF_Title", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WATERMARK_DisplayName {
            get {
                return ResourceManager.GetString("WATERMARK_DisplayName", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WATERMARK_Email {
            get {
                return ResourceManager.GetString("WATERMARK_Email", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WATERMARK_Password {
            get {
                return ResourceManager.GetString("WATERMARK_Password", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WATERMARK_Username {
            get {
                return ResourceManager.GetString("WATERMARK_Username", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_PWRESET_Email {
            get {
                return ResourceManager.GetString("WEB_PWRESET_Email", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_PWRESET_EmailFormat {
            get {
                return ResourceManager.GetString("WEB_PWRESET_EmailFormat", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_PWRESET_EmailRequired {
            get {
                return ResourceManager.GetString("WEB_PWRESET_EmailRequired", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_PWRESET_EmailTemplate_AS {
            get {
                return ResourceManager.GetString("WEB_PWRESET_EmailTemplate_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_PWRESET_Failed {
            get {
                return ResourceManager.GetString("WEB_PWRESET_Failed", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_PWRESET_Reset {
            get {
                return ResourceManager.GetString("WEB_PWRESET_Reset", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_PWRESET_Send {
            get {
                return ResourceManager.GetString("WEB_PWRESET_Send", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_PWRESET_Success {
            get {
                return ResourceManager.GetString("WEB_PWRESET_Success", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_PWRESET_Title {
            get {
                return ResourceManager.GetString("WEB_PWRESET_Title", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_ReturnToApp_AS {
            get {
                return ResourceManager.GetString("WEB_ReturnToApp_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_SETPW_ConfirmPassword {
            get {
                return ResourceManager.GetString("WEB_SETPW_ConfirmPassword", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_SETPW_DoesNotMatch {
            get {
                return ResourceManager.GetString("WEB_SETPW_DoesNotMatch", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_SETPW_Email {
            get {
                return ResourceManager.GetString("WEB_SETPW_Email", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_SETPW_Failed {
            get {
                return ResourceManager.GetString("WEB_SETPW_Failed", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_SETPW_NewPassword {
            get {
                return ResourceManager.GetString("WEB_SETPW_NewPassword", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_SETPW_NewPasswordRequired {
            get {
                return ResourceManager.GetString("WEB_SETPW_NewPasswordRequired", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_SETPW_NewPasswordTooShort {
            get {
                return ResourceManager.GetString("WEB_SETPW_NewPasswordTooShort", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_SETPW_PasswordConfirmRequired {
            get {
                return ResourceManager.GetString("WEB_SETPW_PasswordConfirmRequired", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_SETPW_SetPassword {
            get {
                return ResourceManager.GetString("WEB_SETPW_SetPassword", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_SETPW_Success {
            get {
                return ResourceManager.GetString("WEB_SETPW_Success", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WEB_SETPW_Title {
            get {
                return ResourceManager.GetString("WEB_SETPW_Title", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WELCOME_AllowDataCollection {
            get {
                return ResourceManager.GetString("WELCOME_AllowDataCollection", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WELCOME_and {
            get {
                return ResourceManager.GetString("WELCOME_and", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WELCOME_bestWay_AS {
            get {
                return ResourceManager.GetString("WELCOME_bestWay_AS", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WELCOME_p2 {
            get {
                return ResourceManager.GetString("WELCOME_p2", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WELCOME_PrivPol {
            get {
                return ResourceManager.GetString("WELCOME_PrivPol", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WELCOME_ServiceTerms {
            get {
                return ResourceManager.GetString("WELCOME_ServiceTerms", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string WELCOME_Start {
            get {
                return ResourceManager.GetString("WELCOME_Start", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string wplegal_about_notices {
            get {
                return ResourceManager.GetString("wplegal_about_notices", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
    }
}
