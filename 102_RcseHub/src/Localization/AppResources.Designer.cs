namespace RcseHub.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings: the hub agent's toasts and notes.
    /// </summary>
    public class AppResources {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        public AppResources() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("RcseHub.Localization.AppResources", typeof(AppResources).Assembly);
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

        public static string NLRcsWelcomeToMessagingText {
            get {
                return ResourceManager.GetString("NLRcsWelcomeToMessagingText", resourceCulture);
            }
        }

        public static string NLRcsWelcomeToMessagingTextBody {
            get {
                return ResourceManager.GetString("NLRcsWelcomeToMessagingTextBody", resourceCulture);
            }
        }

        public static string NwwpRcseHubAcceptVideoTransferDialogTextText {
            get {
                return ResourceManager.GetString("NwwpRcseHubAcceptVideoTransferDialogTextText", resourceCulture);
            }
        }

        public static string NwwpRcseHubBackgroundAgentChatNoteText {
            get {
                return ResourceManager.GetString("NwwpRcseHubBackgroundAgentChatNoteText", resourceCulture);
            }
        }

        public static string NwwpRcseHubBackgroundAgentFTNoteText {
            get {
                return ResourceManager.GetString("NwwpRcseHubBackgroundAgentFTNoteText", resourceCulture);
            }
        }

        public static string NwwpRcseHubBackgroundAgentGroupChatNoteText {
            get {
                return ResourceManager.GetString("NwwpRcseHubBackgroundAgentGroupChatNoteText", resourceCulture);
            }
        }

        public static string NwwpRcseHubBackgroundAgentTapToShareVideoAndImagesNoteText {
            get {
                return ResourceManager.GetString("NwwpRcseHubBackgroundAgentTapToShareVideoAndImagesNoteText", resourceCulture);
            }
        }

        public static string NwwpRcseWelcomeToJoynText {
            get {
                return ResourceManager.GetString("NwwpRcseWelcomeToJoynText", resourceCulture);
            }
        }
    }
}
