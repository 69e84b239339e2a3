namespace Nokia.Maps.i18n
{
    /// <summary>The app's strings that the code reads by their resource names (from AppResources.resx).</summary>
    public static class LocalizedResourceStrings
    {
        public static string APPTOAPP_ERROR_NOTSUPPORTED_MESSAGE
        {
            get { return AppResources.ResourceManager.GetString("APPTOAPP_ERROR_NOTSUPPORTED_MESSAGE", AppResources.Culture); }
        }

        public static string COMMUNICATION_GENERAL_ERROR_CAPTION
        {
            get { return AppResources.ResourceManager.GetString("COMMUNICATION_GENERAL_ERROR_CAPTION", AppResources.Culture); }
        }

        public static string DIALOG_OFFLINE_ROAMING_TITLE
        {
            get { return AppResources.ResourceManager.GetString("DIALOG_OFFLINE_ROAMING_TITLE", AppResources.Culture); }
        }

        public static string DIALOG_OFFLINE_ROAMING_MESSAGE
        {
            get { return AppResources.ResourceManager.GetString("DIALOG_OFFLINE_ROAMING_MESSAGE", AppResources.Culture); }
        }

        public static string wplegal_rebrand_next
        {
            get { return AppResources.ResourceManager.GetString("wplegal_rebrand_next", AppResources.Culture); }
        }

        public static string wplegal_welcome_softkey_start
        {
            get { return AppResources.ResourceManager.GetString("wplegal_welcome_softkey_start", AppResources.Culture); }
        }

        public static string wplegal_terms_acceptance
        {
            get { return AppResources.ResourceManager.GetString("wplegal_terms_acceptance", AppResources.Culture); }
        }

        public static string wplegal_privacy_supplement_information
        {
            get { return AppResources.ResourceManager.GetString("wplegal_privacy_supplement_information", AppResources.Culture); }
        }

        public static string wplegal_nokia_service_terms
        {
            get { return AppResources.ResourceManager.GetString("wplegal_nokia_service_terms", AppResources.Culture); }
        }

        public static string wplegal_nokia_privacy_policy
        {
            get { return AppResources.ResourceManager.GetString("wplegal_nokia_privacy_policy", AppResources.Culture); }
        }
    }
}
