namespace telneLia.Resources {
    /// <summary>
    ///   Huidige ressourceklasse, met sterk type, waarmee lokale strings enz. kunnen worden opgezocht.
    /// </summary>
    // Deze klasse is automatisch gegenereerd door de klas StronglyTypedResourceBuilder
    // klasse via een tool zoals ResGen of Visual Studio.
    // Als u een lid wilt toevoegen of verwijderen, bewerkt u het .ResX-bestand en voert u vervolgens ResGen
    // opnieuw uit met het /str-argument, of u maakt het VS-project opnieuw.
    [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        /// <summary>
        ///   Retourneert de in de cache opgeslagen ResourceManager-instantie die wordt gebruikt door deze klasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((object.ReferenceEquals(resourceMan, null))) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("telneLia.Resources.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overschrijft de CurrentUICulture-eigenschap van de huidige thread voor alle
        ///   zoekbewerkingen van ResourceManager met behulp van deze klasse met sterk type.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Accept_Button {
            get {
                return ResourceManager.GetString("Accept_Button", resourceCulture);
            }
        }
        
        public static string AppBarButtonText {
            get {
                return ResourceManager.GetString("AppBarButtonText", resourceCulture);
            }
        }
        
        public static string AppBarMenuItemText {
            get {
                return ResourceManager.GetString("AppBarMenuItemText", resourceCulture);
            }
        }
        
        public static string ApplicationTitle {
            get {
                return ResourceManager.GetString("ApplicationTitle", resourceCulture);
            }
        }
        
        public static string AS_Account {
            get {
                return ResourceManager.GetString("AS_Account", resourceCulture);
            }
        }
        
        public static string AS_Account_suspended {
            get {
                return ResourceManager.GetString("AS_Account_suspended", resourceCulture);
            }
        }
        
        public static string AS_Passcode_not_validated {
            get {
                return ResourceManager.GetString("AS_Passcode_not_validated", resourceCulture);
            }
        }
        
        public static string AS_Uverse {
            get {
                return ResourceManager.GetString("AS_Uverse", resourceCulture);
            }
        }
        
        public static string AS_Wireless {
            get {
                return ResourceManager.GetString("AS_Wireless", resourceCulture);
            }
        }
        
        public static string AS_Wireline {
            get {
                return ResourceManager.GetString("AS_Wireline", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CancelButton {
            get {
                return ResourceManager.GetString("CancelButton", resourceCulture);
            }
        }
        
        public static string Checking_Registration_Status_Text {
            get {
                return ResourceManager.GetString("Checking_Registration_Status_Text", resourceCulture);
            }
        }
        
        public static string Contact_IXNOTIA {
            get {
                return ResourceManager.GetString("Contact_IXNOTIA", resourceCulture);
            }
        }
        
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string Delete_Login {
            get {
                return ResourceManager.GetString("Delete_Login", resourceCulture);
            }
        }
        
        public static string Delete_Login_Message {
            get {
                return ResourceManager.GetString("Delete_Login_Message", resourceCulture);
            }
        }
        
        public static string Done {
            get {
                return ResourceManager.GetString("Done", resourceCulture);
            }
        }
        
        public static string Done_Button {
            get {
                return ResourceManager.GetString("Done_Button", resourceCulture);
            }
        }
        
        public static string Dont_Save_Password_Button {
            get {
                return ResourceManager.GetString("Dont_Save_Password_Button", resourceCulture);
            }
        }
        
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        public static string Edit_Password {
            get {
                return ResourceManager.GetString("Edit_Password", resourceCulture);
            }
        }
        
        public static string Edit_saved_accounts {
            get {
                return ResourceManager.GetString("Edit_saved_accounts", resourceCulture);
            }
        }
        
        public static string End_User_License_Agreement {
            get {
                return ResourceManager.GetString("End_User_License_Agreement", resourceCulture);
            }
        }
        
        public static string Enter_new_password {
            get {
                return ResourceManager.GetString("Enter_new_password", resourceCulture);
            }
        }
        
        public static string Enter_Password {
            get {
                return ResourceManager.GetString("Enter_Password", resourceCulture);
            }
        }
        
        public static string Enter_password_for {
            get {
                return ResourceManager.GetString("Enter_password_for", resourceCulture);
            }
        }
        
        public static string Find_a_Store {
            get {
                return ResourceManager.GetString("Find_a_Store", resourceCulture);
            }
        }
        
        public static string Forgot_ID {
            get {
                return ResourceManager.GetString("Forgot_ID", resourceCulture);
            }
        }
        
        public static string Forgot_Password {
            get {
                return ResourceManager.GetString("Forgot_Password", resourceCulture);
            }
        }
        
        public static string Forgot_Password_Quest {
            get {
                return ResourceManager.GetString("Forgot_Password_Quest", resourceCulture);
            }
        }
        
        public static string Get_Support {
            get {
                return ResourceManager.GetString("Get_Support", resourceCulture);
            }
        }
        
        public static string Go_To_Web {
            get {
                return ResourceManager.GetString("Go_To_Web", resourceCulture);
            }
        }
        
        public static string GoPhone_Legal {
            get {
                return ResourceManager.GetString("GoPhone_Legal", resourceCulture);
            }
        }
        
        public static string Help_Support {
            get {
                return ResourceManager.GetString("Help_Support", resourceCulture);
            }
        }
        
        public static string Launch_in_browser {
            get {
                return ResourceManager.GetString("Launch_in_browser", resourceCulture);
            }
        }
        
        public static string Leaving_LanmeVo {
            get {
                return ResourceManager.GetString("Leaving_LanmeVo", resourceCulture);
            }
        }
        
        public static string Legal {
            get {
                return ResourceManager.GetString("Legal", resourceCulture);
            }
        }
        
        public static string Log_In {
            get {
                return ResourceManager.GetString("Log_In", resourceCulture);
            }
        }
        
        public static string Log_in_with_a_saved_account {
            get {
                return ResourceManager.GetString("Log_in_with_a_saved_account", resourceCulture);
            }
        }
        
        public static string Log_out {
            get {
                return ResourceManager.GetString("Log_out", resourceCulture);
            }
        }
        
        public static string Log_out_Message {
            get {
                return ResourceManager.GetString("Log_out_Message", resourceCulture);
            }
        }
        
        public static string Logging_In {
            get {
                return ResourceManager.GetString("Logging_In", resourceCulture);
            }
        }
        
        public static string Logging_in_with {
            get {
                return ResourceManager.GetString("Logging_in_with", resourceCulture);
            }
        }
        
        public static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        public static string Login_Error {
            get {
                return ResourceManager.GetString("Login_Error", resourceCulture);
            }
        }
        
        public static string Login_Logo_Image {
            get {
                return ResourceManager.GetString("Login_Logo_Image", resourceCulture);
            }
        }
        
        public static string Login_UID_Info_Access_ID_Example {
            get {
                return ResourceManager.GetString("Login_UID_Info_Access_ID_Example", resourceCulture);
            }
        }
        
        public static string Login_UID_Info_Access_ID_Label {
            get {
                return ResourceManager.GetString("Login_UID_Info_Access_ID_Label", resourceCulture);
            }
        }
        
        public static string Login_UID_Info_Get_Access_ID {
            get {
                return ResourceManager.GetString("Login_UID_Info_Get_Access_ID", resourceCulture);
            }
        }
        
        public static string Login_UID_Info_Instructions {
            get {
                return ResourceManager.GetString("Login_UID_Info_Instructions", resourceCulture);
            }
        }
        
        public static string Login_UID_Info_Uverse_Example {
            get {
                return ResourceManager.GetString("Login_UID_Info_Uverse_Example", resourceCulture);
            }
        }
        
        public static string Login_UID_Info_Uverse_Label {
            get {
                return ResourceManager.GetString("Login_UID_Info_Uverse_Label", resourceCulture);
            }
        }
        
        public static string Login_UID_Info_Wireless_Example {
            get {
                return ResourceManager.GetString("Login_UID_Info_Wireless_Example", resourceCulture);
            }
        }
        
        public static string Login_UID_Info_Wireless_Label {
            get {
                return ResourceManager.GetString("Login_UID_Info_Wireless_Label", resourceCulture);
            }
        }
        
        public static string Login_UID_Info_Wireline_Example {
            get {
                return ResourceManager.GetString("Login_UID_Info_Wireline_Example", resourceCulture);
            }
        }
        
        public static string Login_UID_Info_Wireline_Label {
            get {
                return ResourceManager.GetString("Login_UID_Info_Wireline_Label", resourceCulture);
            }
        }
        
        public static string Login_with_another_User_ID {
            get {
                return ResourceManager.GetString("Login_with_another_User_ID", resourceCulture);
            }
        }
        
        public static string More_From_IXNOTIA {
            get {
                return ResourceManager.GetString("More_From_IXNOTIA", resourceCulture);
            }
        }
        
        public static string Network_Notification {
            get {
                return ResourceManager.GetString("Network_Notification", resourceCulture);
            }
        }
        
        public static string New_Account_Login {
            get {
                return ResourceManager.GetString("New_Account_Login", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        public static string Please_Wait {
            get {
                return ResourceManager.GetString("Please_Wait", resourceCulture);
            }
        }
        
        public static string Privacy {
            get {
                return ResourceManager.GetString("Privacy", resourceCulture);
            }
        }
        
        public static string Privacy_policy {
            get {
                return ResourceManager.GetString("Privacy_policy", resourceCulture);
            }
        }
        
        public static string Register_Account {
            get {
                return ResourceManager.GetString("Register_Account", resourceCulture);
            }
        }
        
        public static string Register_Another_Account {
            get {
                return ResourceManager.GetString("Register_Another_Account", resourceCulture);
            }
        }
        
        public static string Remind_Me_Later {
            get {
                return ResourceManager.GetString("Remind_Me_Later", resourceCulture);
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
        
        public static string Save_Password {
            get {
                return ResourceManager.GetString("Save_Password", resourceCulture);
            }
        }
        
        public static string Save_Password_Alert_Text {
            get {
                return ResourceManager.GetString("Save_Password_Alert_Text", resourceCulture);
            }
        }
        
        public static string Save_Password_Button {
            get {
                return ResourceManager.GetString("Save_Password_Button", resourceCulture);
            }
        }
        
        public static string Save_Password_Info {
            get {
                return ResourceManager.GetString("Save_Password_Info", resourceCulture);
            }
        }
        
        public static string Save_Password_Toggle {
            get {
                return ResourceManager.GetString("Save_Password_Toggle", resourceCulture);
            }
        }
        
        public static string Session_Ended {
            get {
                return ResourceManager.GetString("Session_Ended", resourceCulture);
            }
        }
        
        public static string Session_Ended_Message {
            get {
                return ResourceManager.GetString("Session_Ended_Message", resourceCulture);
            }
        }
        
        public static string Shop_IXNOTIA {
            get {
                return ResourceManager.GetString("Shop_IXNOTIA", resourceCulture);
            }
        }
        
        public static string Store_Locations_and_Appointments {
            get {
                return ResourceManager.GetString("Store_Locations_and_Appointments", resourceCulture);
            }
        }
        
        public static string Terms_of_use {
            get {
                return ResourceManager.GetString("Terms_of_use", resourceCulture);
            }
        }
        
        public static string There_was_a_login_error {
            get {
                return ResourceManager.GetString("There_was_a_login_error", resourceCulture);
            }
        }
        
        public static string Update_Password {
            get {
                return ResourceManager.GetString("Update_Password", resourceCulture);
            }
        }
        
        public static string Updating_Saved_Login {
            get {
                return ResourceManager.GetString("Updating_Saved_Login", resourceCulture);
            }
        }
        
        public static string Upgrade_Available {
            get {
                return ResourceManager.GetString("Upgrade_Available", resourceCulture);
            }
        }
        
        public static string Upgrade_Available_Msg {
            get {
                return ResourceManager.GetString("Upgrade_Available_Msg", resourceCulture);
            }
        }
        
        public static string Upgrade_Required {
            get {
                return ResourceManager.GetString("Upgrade_Required", resourceCulture);
            }
        }
        
        public static string Upgrade_Required_Msg {
            get {
                return ResourceManager.GetString("Upgrade_Required_Msg", resourceCulture);
            }
        }
        
        public static string Upgrade_the_App {
            get {
                return ResourceManager.GetString("Upgrade_the_App", resourceCulture);
            }
        }
        
        public static string User_ID {
            get {
                return ResourceManager.GetString("User_ID", resourceCulture);
            }
        }
        
        public static string User_ID_No_Semi_Colon {
            get {
                return ResourceManager.GetString("User_ID_No_Semi_Colon", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
