namespace Nokia.NoA.ContactStore.Localization {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class StringLibrary {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringLibrary() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Nokia.NoA.ContactStore.Localization.StringLibrary", typeof(StringLibrary).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
 
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string wp_error_accntexists_header {
            get {
                return ResourceManager.GetString("wp_error_accntexists_header", resourceCulture);
            }
        }

        public static string wp_error_general_connectionerror01 {
            get {
                return ResourceManager.GetString("wp_error_general_connectionerror01", resourceCulture);
            }
        }
        
        public static string wp_error_general_connectionerror02 {
            get {
                return ResourceManager.GetString("wp_error_general_connectionerror02", resourceCulture);
            }
        }
        
        public static string wp_error_general_incorrectdate_header {
            get {
                return ResourceManager.GetString("wp_error_general_incorrectdate_header", resourceCulture);
            }
        }
        
        public static string wp_error_general_incorrectdate_text {
            get {
                return ResourceManager.GetString("wp_error_general_incorrectdate_text", resourceCulture);
            }
        }
        
        public static string wp_error_general_networkerror_header {
            get {
                return ResourceManager.GetString("wp_error_general_networkerror_header", resourceCulture);
            }
        }
        
        public static string wp_sso_button_cancel {
            get {
                return ResourceManager.GetString("wp_sso_button_cancel", resourceCulture);
            }
        }
        
        public static string wp_sso_button_tryagain {
            get {
                return ResourceManager.GetString("wp_sso_button_tryagain", resourceCulture);
            }
        }
        
        public static string wp_sso_header_no_connection {
            get {
                return ResourceManager.GetString("wp_sso_header_no_connection", resourceCulture);
            }
        }
        
        public static string wp_sso_header_nokiaaccount {
            get {
                return ResourceManager.GetString("wp_sso_header_nokiaaccount", resourceCulture);
            }
        }
        
        public static string wp_sso_listitem_subtitle_nokia_account {
            get {
                return ResourceManager.GetString("wp_sso_listitem_subtitle_nokia_account", resourceCulture);
            }
        }
        
        public static string wp_sso_listitem_subtitle_signedin {
            get {
                return ResourceManager.GetString("wp_sso_listitem_subtitle_signedin", resourceCulture);
            }
        }
        
        public static string wp_sso_listitem_subtitle_synchronising {
            get {
                return ResourceManager.GetString("wp_sso_listitem_subtitle_synchronising", resourceCulture);
            }
        }
        
        public static string wp_sso_message_connecting {
            get {
                return ResourceManager.GetString("wp_sso_message_connecting", resourceCulture);
            }
        }
        
        public static string wp_sso_message_deleting {
            get {
                return ResourceManager.GetString("wp_sso_message_deleting", resourceCulture);
            }
        }
        
        public static string wp_sso_message_signing_in {
            get {
                return ResourceManager.GetString("wp_sso_message_signing_in", resourceCulture);
            }
        }
        
        public static string wp_sso_message_syncing {
            get {
                return ResourceManager.GetString("wp_sso_message_syncing", resourceCulture);
            }
        }
        
        public static string wp_sso_toast_reauthentication {
            get {
                return ResourceManager.GetString("wp_sso_toast_reauthentication", resourceCulture);
            }
        }
        
        public static string wp_sso_txtlabel_no_connection {
            get {
                return ResourceManager.GetString("wp_sso_txtlabel_no_connection", resourceCulture);
            }
        }
    }
}
