namespace BrideZo.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class AppResources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal AppResources() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("BrideZo.Resources.AppResources", typeof(AppResources).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ALL {
            get {
                return ResourceManager.GetString("ALL", resourceCulture);
            }
        }

        public static string APPBAR_CANCEL {
            get {
                return ResourceManager.GetString("APPBAR_CANCEL", resourceCulture);
            }
        }

        public static string APPBAR_LIBRARY {
            get {
                return ResourceManager.GetString("APPBAR_LIBRARY", resourceCulture);
            }
        }

        public static string APPBAR_RESET {
            get {
                return ResourceManager.GetString("APPBAR_RESET", resourceCulture);
            }
        }

        public static string APPBAR_SAVE {
            get {
                return ResourceManager.GetString("APPBAR_SAVE", resourceCulture);
            }
        }

        public static string APPBAR_SHARE {
            get {
                return ResourceManager.GetString("APPBAR_SHARE", resourceCulture);
            }
        }

        public static string APPBAR_SORT {
            get {
                return ResourceManager.GetString("APPBAR_SORT", resourceCulture);
            }
        }

        public static string DAYS_120 {
            get {
                return ResourceManager.GetString("DAYS_120", resourceCulture);
            }
        }

        public static string DAYS_30 {
            get {
                return ResourceManager.GetString("DAYS_30", resourceCulture);
            }
        }

        public static string DAYS_60 {
            get {
                return ResourceManager.GetString("DAYS_60", resourceCulture);
            }
        }

        public static string DAYS_90 {
            get {
                return ResourceManager.GetString("DAYS_90", resourceCulture);
            }
        }

        public static string EMAIL {
            get {
                return ResourceManager.GetString("EMAIL", resourceCulture);
            }
        }

        public static string JOINING {
            get {
                return ResourceManager.GetString("JOINING", resourceCulture);
            }
        }

        public static string JOIN_ERROR1 {
            get {
                return ResourceManager.GetString("JOIN_ERROR1", resourceCulture);
            }
        }

        public static string JOIN_ERROR2 {
            get {
                return ResourceManager.GetString("JOIN_ERROR2", resourceCulture);
            }
        }

        public static string JOIN_ERROR3 {
            get {
                return ResourceManager.GetString("JOIN_ERROR3", resourceCulture);
            }
        }

        public static string MENU_ARCHIVE {
            get {
                return ResourceManager.GetString("MENU_ARCHIVE", resourceCulture);
            }
        }

        public static string MENU_DELETE {
            get {
                return ResourceManager.GetString("MENU_DELETE", resourceCulture);
            }
        }

        public static string MENU_DOWNLOAD {
            get {
                return ResourceManager.GetString("MENU_DOWNLOAD", resourceCulture);
            }
        }

        public static string MENU_PIN {
            get {
                return ResourceManager.GetString("MENU_PIN", resourceCulture);
            }
        }

        public static string MENU_RESTORE {
            get {
                return ResourceManager.GetString("MENU_RESTORE", resourceCulture);
            }
        }

        public static string MENU_SHARE {
            get {
                return ResourceManager.GetString("MENU_SHARE", resourceCulture);
            }
        }

        public static string MESSAGING {
            get {
                return ResourceManager.GetString("MESSAGING", resourceCulture);
            }
        }

        public static string MSG_ALREADY_EXISTS_IN_LIBRARY {
            get {
                return ResourceManager.GetString("MSG_ALREADY_EXISTS_IN_LIBRARY", resourceCulture);
            }
        }

        public static string MSG_ALREADY_HAVE_SUBSCRIPTION {
            get {
                return ResourceManager.GetString("MSG_ALREADY_HAVE_SUBSCRIPTION", resourceCulture);
            }
        }

        public static string MSG_ARCHIVED {
            get {
                return ResourceManager.GetString("MSG_ARCHIVED", resourceCulture);
            }
        }

        public static string MSG_DELETED {
            get {
                return ResourceManager.GetString("MSG_DELETED", resourceCulture);
            }
        }

        public static string MSG_RESTORED {
            get {
                return ResourceManager.GetString("MSG_RESTORED", resourceCulture);
            }
        }

        public static string MSG_UNABLE_TO_DOWNLOAD {
            get {
                return ResourceManager.GetString("MSG_UNABLE_TO_DOWNLOAD", resourceCulture);
            }
        }

        public static string MSG_WIFI_AUTODOWNLOAD {
            get {
                return ResourceManager.GetString("MSG_WIFI_AUTODOWNLOAD", resourceCulture);
            }
        }

        public static string MSG_WIFI_AUTODOWNLOAD_BODY {
            get {
                return ResourceManager.GetString("MSG_WIFI_AUTODOWNLOAD_BODY", resourceCulture);
            }
        }

        public static string NEVER {
            get {
                return ResourceManager.GetString("NEVER", resourceCulture);
            }
        }

        public static string NO {
            get {
                return ResourceManager.GetString("NO", resourceCulture);
            }
        }

        public static string No_Internet {
            get {
                return ResourceManager.GetString("No_Internet", resourceCulture);
            }
        }

        public static string PASSWORDS_DO_NOT_MATCH {
            get {
                return ResourceManager.GetString("PASSWORDS_DO_NOT_MATCH", resourceCulture);
            }
        }

        public static string ResourceFlowDirection {
            get {
                return ResourceManager.GetString("ResourceFlowDirection", resourceCulture);
            }
        }

        public static string ResourceLanguage {
            get {
                return ResourceManager.GetString("ResourceLanguage", resourceCulture);
            }
        }

        public static string SHARE_BODY1 {
            get {
                return ResourceManager.GetString("SHARE_BODY1", resourceCulture);
            }
        }

        public static string SHARE_BODY3 {
            get {
                return ResourceManager.GetString("SHARE_BODY3", resourceCulture);
            }
        }

        public static string SHARE_SUBJECT1 {
            get {
                return ResourceManager.GetString("SHARE_SUBJECT1", resourceCulture);
            }
        }

        public static string SOCIAL_NETWORKS {
            get {
                return ResourceManager.GetString("SOCIAL_NETWORKS", resourceCulture);
            }
        }

        public static string ServicesDown {
            get {
                return ResourceManager.GetString("ServicesDown", resourceCulture);
            }
        }

        public static string UNEXPECTED_ERROR {
            get {
                return ResourceManager.GetString("UNEXPECTED_ERROR", resourceCulture);
            }
        }

        public static string YES {
            get {
                return ResourceManager.GetString("YES", resourceCulture);
            }
        }
    }
}
