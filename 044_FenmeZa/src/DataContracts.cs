/*
 * Defines the data shapes for the JSON the app exchanges with its server. A base reply type
 * carries result, message and result_code, and a family of reply types nested inside it each add
 * the fields of one kind of call. Namespace-level item types fill the arrays and lists those
 * replies hold. The classes contain no logic beyond property storage, one ToString and a few
 * defaults. With Newtonsoft's default settings each public property or field binds to the JSON key
 * of the same name, so renaming a member changes which key it reads or writes.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows.Controls;
using System.Windows.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FenmeZa
{
    /// <summary>
    /// Every nested response type derives from this class, so each one also carries result, message
    /// and result_code. Outside this class the nested types are reached through it, as
    /// ServerResponse.LoginResponse.
    /// </summary>
    public class ServerResponse
    {
        /// <summary>
        /// Newtonsoft's default contract skips private fields, so only the three public properties
        /// below appear as JSON members.
        /// </summary>
        private string replyMsg,
                       replyResult,
                       replyResult_Code;

        public string result
        {
            get { return replyResult; }
            set { replyResult = value; }
        }

        public string message
        {
            get { return replyMsg; }
            set { replyMsg = value; }
        }
        public string result_code
        {
            get { return replyResult_Code; }
            set { replyResult_Code = value; }
        }

		/// <summary>
		/// passwords carries full records, while all_ids and sharing_changes list only ids and
		/// sharing flags. None of these members is initialized, so a reply without one of the keys
		/// leaves that member null.
		/// </summary>
		public class InternetSyncResponse : ServerResponse
        {
            public List<PasswordRecord> passwords { get; set; }
			public List<string> pending_shares_from { get; set; }
            public int[] all_ids { get; set; }
			public SharingChanges[] sharing_changes { get; set; }
			public string encryption_params { get; set; }
			public string encrypted_private_key { get; set; }

        }
		/// <summary>
		/// The key sharing_changes here holds pairs of server and app ids, not the SharingChanges
		/// items that InternetSyncResponse reads under the same key, so the two element types are
		/// not interchangeable.
		/// </summary>
		public class ConversionResponse : ServerResponse
		{
			public Password_Mappings[] sharing_changes { get; set; }
		}
		/// <summary>
		/// record_permissions and user_public_keys arrive as separate arrays; matching a username
		/// in one to its key in the other is left to the code that reads them.
		/// </summary>
		public class SharePermissionResponse : ServerResponse
		{
			public Record_Permissions[] record_permissions { get; set; }
			public UserPublicKeys[] user_public_keys { get; set; }
		}
		public class PublicKeyResponse : ServerResponse
		{
			public string public_key { get; set; }
		}
        public class UserSettingsResponse : ServerResponse
        {
            private UserSettings _settings;
            public UserSettings settings
            {
                get { return _settings; }
                set { _settings = value; }
            }
            /// <summary>
            /// Formats only result and message on two lines, leaving out result_code and settings.
            /// A null part adds nothing, so result "ok" with a null message gives "result:
            /// ok\nmessage: ".
            /// </summary>
            public override string ToString()
            {
                return "result: " + result + "\nmessage: " + message;
            }
        }
        public class GetRecordResponse : ServerResponse
        {
            /// <summary>
            /// Starts as an empty record, so a reply without a password key still yields a non-null
            /// password. The field is public, so Newtonsoft's default contract also treats
            /// _password as a member alongside password.
            /// </summary>
            public PasswordRecord _password = new PasswordRecord();
            public PasswordRecord password
            {
                get { return _password; }
                set { _password = value; }
             }
            /// <summary>
            /// Unlike _password, this starts null, so a reply without a settings key leaves
            /// settings null.
            /// </summary>
            public UserSettings _settings;
            public UserSettings settings
            {
                get { return _settings; }
                set { _settings = value; }
            }
        }
        public class PassFailResponse : ServerResponse
        {
            /// <summary>
            /// Because id is an int, a reply without an id key leaves it at 0. The loopback title
            /// strings stay null when absent.
            /// </summary>
            public int _id;

            public int id
            {
                get { return _id; }
                set { _id = value; }
            }
            public string _loopback_title1;

            public string loopback_title1
            {
                get { return _loopback_title1; }
                set { _loopback_title1 = value; }
            }

            public string _loopback_title2;

            public string loopback_title2
            {
                get { return _loopback_title2; }
                set { _loopback_title2 = value; }
            }
            public string _loopback_title3;

            public string loopback_title3
            {
                get { return _loopback_title3; }
                set { _loopback_title3 = value; }
            }
        }
        public class FileUploadResponse : ServerResponse
        {
        	public FileUpload[] file_uploads { get; set; }
			public FileUpload[] thumbnail_uploads { get; set; }
        }
		public class NotifyResponse : ServerResponse
        {
        	public string notify_msg { get; set; }
			public string notify_title { get; set; }
			public string code { get; set; }
        }
        public class LoginResponse : ServerResponse
        {
        	/// <summary>
        	/// iterations is an int here, whereas BackupList declares iterations as a string, so
        	/// the two values are read differently.
        	/// </summary>
        	public int iterations { get; set; }
			public string salt { get; set; }
			public string session_token { get; set; }
			public string channel { get; set; }
			public string device_token { get; set; }
        }

        public class DownloadResponse : ServerResponse
        {
            public Downloads[] downloads { get; set; }
        }

        public class CheckUserExists : ServerResponse
        {
			/// <summary>
			/// These are public fields, not properties. They start as empty strings, so a missing
			/// key gives "" instead of null.
			/// </summary>
			public string user_id = "";
			public string security_question = "";
			public string security_answer = "";
        }

		public class RegisterResponse : ServerResponse
        {
        	public string user_id { get; set; }
        }
        public class RestoreListResponse : ServerResponse
        {
            public BackupList[] backups { get; set; }
        }
		/// <summary>
		/// Repeats the backup summary fields of BackupList without its security_question, salt and
		/// iterations, and adds record_data.
		/// </summary>
		public class FinalRestoreResponse : ServerResponse
        {
        	public int id { get; set; }
			public string title { get; set; }
			public string record_data { get; set; }
			public string date_created { get; set; }
			public int num_records { get; set; }
        }
        public class OldRestoreResponse : ServerResponse
        {
			public List<RestorePasswords> passwords { get; set; }
        }
		public class MigrateResponse : ServerResponse
		{
		}
		/// <summary>
		/// Flags such as subscription_active, free_trial and file_plan_active, and counts such as
		/// free_trial_days and num_devices, are typed as strings, so readers compare or parse text.
		/// unauthorized_device is the only bool and is false when the key is absent.
		/// </summary>
		public class EmergencryCheckResponse : ServerResponse
		{
			public string command { get; set; }
			public string best_code { get; set; }
			public string subscription_active { get; set; }
			public string free_trial { get; set; }
			public string free_trial_days { get; set; }
			public string restore { get; set; }
			public string in_app_pid { get; set; }
			public string in_app_pid_auto { get; set; }
			public string join_list_button { get; set; }
			public string simple_alert_title { get; set; }
			public string simple_alert_message { get; set; }
			public string simple_buy_title { get; set; }
			public string simple_buy_message { get; set; }
			public string upsell_title { get; set; }
			public string upsell_button { get; set; }
			public string upsell_message { get; set; }
			public string upsell_message_sm { get; set; }
			public string show_title_warning { get; set; }
			public string app_store_link { get; set; }
			public string in_app_title1 { get; set; }
			public string in_app_title2 { get; set; }
			public string in_app_title3 { get; set; }
			public string in_app_buy { get; set; }
			public string in_app_cancel { get; set; }
			public string in_app_message1 { get; set; }
			public string in_app_message2 { get; set; }
			public string in_app_message3 { get; set; }
			public string alut { get; set; }
			public string alum { get; set; }
			public string alucbt { get; set; }
			public string alubt { get; set; }
			public string alu { get; set; }
			public string backup_screen_title { get; set; }
			public string after_login_title { get; set; }
			public string after_login_message { get; set; }
			public string after_login_cancel { get; set; }
			public string after_login_buy { get; set; }
			public string paid_subcode { get; set; }

			public string num_devices{ get; set; }
			public string file_plan_active { get; set; }
			public string file_plan_days { get; set; }
			public string file_plan_type { get; set; }
			public PurchasePlan files_plan { get; set; }
			public List<PurchasePlan> files_plans { get; set; }
			public PurchasePlan base_plan { get; set; }

			public string ixnotia_subid { get; set; }
			public string ixnotia_billing_method { get; set; }
			public string ixnotia_current_pid { get; set; }
			public string ixnotia_pid1 { get; set; }
			public string ixnotia_pid2 { get; set; }
			public string ixnotia_pid3 { get; set; }
			public string ixnotia_pricing { get; set; }
			public string ixnotia_pricing2 { get; set; }
			public string ixnotia_pricing3 { get; set; }
			public string ixnotia_terms_qpass { get; set; }
			public string ixnotia_terms_qpass2 { get; set; }
			public string ixnotia_terms_qpass3 { get; set; }
			public string ixnotia_terms_cc { get; set; }
			public string ixnotia_terms_cc2 { get; set; }
			public string ixnotia_terms_cc3 { get; set; }
			public string ixnotia_terms_button { get; set; }
			public string ixnotia_pay_ixnotia_button { get; set; }
			public string ixnotia_pay_cc_button { get; set; }
			public string appstore_type { get; set; }

			public string twostep_title { get; set; }
			public string twostep_option1 { get; set; }
			public string twostep_option2 { get; set; }
			public string twostep_option3 { get; set; }
			public string twostep_checkout { get; set; }
			public string twostep_pid1 { get; set; }
			public string twostep_pid2 { get; set; }
			public string twostep_pid3 { get; set; }

			public bool unauthorized_device { get; set; }

			/// <summary>
			/// Pre-creating files_plan and files_plans means a reply lacking those keys still gives
			/// an empty plan and an empty list rather than null. base_plan gets no such default and
			/// stays null when absent.
			/// </summary>
			public EmergencryCheckResponse()
			{
				files_plan = new PurchasePlan();
				files_plans = new List<PurchasePlan>();
			}
		}
		public class FreeLicenseResponse : ServerResponse
        { 
			public string license_key { get; set; }
			public string product_id { get; set; }
		}
		public class QPassIDResponse : ServerResponse
		{
			public string subid { get; set; }
		}

		public class QPassPurchaseResponse : ServerResponse
		{
			public string token { get; set; }
		}
		public class GetBestCode : ServerResponse
		{
			public string best_code { get; set; }
		}
		public class AuthenticatePingUserResponse : ServerResponse
		{
		}
		public class ChangeMasterPasswordResponse : ServerResponse
		{
		}
		public class ChangeEmailAddressResponse : ServerResponse
		{
		}
		/// <summary>
		/// Uses the same two member names and types as InternetSyncResponse, but without its id
		/// list, sharing changes or key material.
		/// </summary>
		public class SearchResponse : ServerResponse
		{
			public List<PasswordRecord> passwords { get; set; }
			public List<string> pending_shares_from { get; set; }
		}
		public class SuggestResponse : ServerResponse
		{
			public string[] Suggestions { get; set; }
		}
		public class GetSharedPermissionResponse : ServerResponse
		{
			public SharedPermissions[] permissions { get; set; }
		}
		public class ShareRecordResponse : ServerResponse
		{
			public ShareStatus[] share_status { get; set; }
		}
		/// <summary>
		/// migrated is false and password_mappings is null when their keys are absent.
		/// </summary>
		public class SyncUploadResponse : ServerResponse
		{
			public PasswordMappings[] password_mappings { get; set; }
			public bool migrated { get; set; }
		}
		public class GetDevicesResponse : ServerResponse
		{
			public GetDevices[] devices { get; set; }
		}
    }
	public class SharedPermissions
	{
		public string username { get; set; }
		public bool owner { get; set; }
		public bool editable { get; set; }
		public bool awaiting_approval { get;set; }
	}
	public class SharingChanges
	{
		public bool shared { get; set; }
		public int password_id { get; set; }
	}

	public class DeleteRecords
	{
		public int id { get; set; }
		public int deleted { get; set; }
	}
	/// <summary>
	/// Has the same shape as Password_Mappings. Each entry pairs a record's server id with its
	/// local app id, and SyncUploadResponse uses this type while ConversionResponse uses the other.
	/// </summary>
	public class PasswordMappings
	{
		public int server_id { get; set; }
		public int app_id { get; set; }
	}
	public class GetDevices{
		public string device_name{ get; set; }
		public string platform{ get; set; }
		public string uid{ get; set; }
		public string activation_id{ get; set; }
	}

	/// <summary>
	/// Holds the same id, data, version and key members as Passwords, without the deleted flag, key
	/// type, udata or extra.
	/// </summary>
	public class Records{
		public int app_id{ get; set; }
		public string data{ get; set; }
		public int version{ get; set; }
		public int id{ get; set; }
		public string record_key{ get; set; }
	}

	/// <summary>
	/// deleted is an int rather than a bool, and extra is kept as a raw string.
	/// </summary>
	public class Passwords
	{
		public int app_id{ get; set; }
		public string data{ get; set; }
		public int version{ get; set; }
		public int deleted{ get; set; }
		public int id{ get; set; }
		public string record_key{ get; set; }
		public int record_key_type { get; set; }
		public Udata udata{ get; set; }
		public string extra { get; set; }
	}

	/// <summary>
	/// extra is a JObject here, so any JSON object under that key is kept whole, whereas Passwords
	/// stores extra as a string. custom stays null when the key is absent.
	/// </summary>
	public class RestorePasswords{
        public Udata udata { get; set; }
        public JObject extra { get; set; }
        public CustomFields[] custom { get; set; }
        public string record_key { get; set; }
        public int record_key_type { get; set; }
        public string folder { get; set; }
        public string link { get; set; }
		public string notes { get; set; }
        public string secret1 { get; set; }
		public string secret2 { get; set; }
        public string title { get; set; }
        public int version { get; set; }
    }

	public class Password_Mappings
	{
		public int server_id { get; set; }
		public int app_id { get; set; }
	}

	/// <summary>
	/// Each entry names a recipient address, a record id with its record_key, and whether the
	/// recipient may edit.
	/// </summary>
	public class Shares
	{
		public string to_email { get; set; }
		public int id { get; set; }
		public string record_key { get; set; }
		public bool editable { get; set; }
	}
	public class ShareStatus
	{
		public string to_email { get; set; }
		public int id { get; set; }
		public string status { get; set; }
	}
	public class Permissions
	{
		public string username { get; set; }
		public bool owner { get; set; }
		public bool editable { get; set; }
	}
	/// <summary>
	/// Groups the permission entries of a single record under its record_id.
	/// </summary>
	public class Record_Permissions
	{
		public Permissions[] permissions { get; set; }
		public int record_id { get; set; }
	}
	public class UserPublicKeys
	{
		public string username { get; set; }
		public string public_key { get; set; }
	}
	/// <summary>
	/// iterations is a string here, so a numeric value must be parsed before it can serve as a
	/// count like LoginResponse.iterations.
	/// </summary>
	public class BackupList {
		public int id { get; set; }
		public string title { get; set; }
		public string date_created { get; set; }
		public int num_records { get; set; }
		public string security_question { get; set; }
		public string salt { get; set; }
		public string iterations { get; set; }
	}
}
