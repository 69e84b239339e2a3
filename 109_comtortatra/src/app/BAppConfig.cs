/*
 * Abstract base that holds the settings shared by every application configuration and reads them
 * from an XML resource. parse walks the file with an XmlReader. For each element inside Main that
 * carries attributes, it passes the element name and its value attribute to the virtual parameter,
 * so a subclass override receives every entry and can chain to the base. parameter here assigns
 * the shared static fields and ignores names it does not recognise.
 */
using System;
using System.Xml;


namespace com.tortatra.app
{
    public abstract class BAppConfig
    {
        // Debug
        public const bool DEBUG_FIRST_USE = false;
        public const bool DEBUG_SIM_MCC = false;
        public const bool DEBUG_REMINDER = false;
        public const bool DEBUG_FIRST_USE_STIMULATION = false;
        public const bool DEBUG_APP_STATUS = false;
        public const bool SIMULATE_SIM_SWAP = false;
        public const bool EDIT_CONTACT_BIRTHDAY_ENABLED = false;
        public const bool EDIT_CONTACT_HIDE_SECTION_IF_EMPTY = false;
        public const bool DEBUG_CALENDAR_SELECTION = false;
        public const bool ENABLE_CUSTOM_DEFAULT_CONTACT_ACCOUNT = false;
        public const bool UNGROUPED_VISIBLE = true;        

        /// <summary>
        /// The L on the first factor makes the whole product long: 100 * 1024 * 1024 = 104,857,600.
        /// </summary>
        public const long MAX_DOWNLOAD_SPACE = 100L * 1024 * 1024;
        /// <summary>
        /// 5 * 1024 * 1024 = 5,242,880.
        /// </summary>
        public const long CACHE_MEMORY_SPACE = 5L * 1024 * 1024;

        public static bool DEBUG = true;
        public static bool VERBOSE = false;
        public static string PACKAGE_NAME = "com.quavizo.phonebackup";
        /// <summary>
        /// Computed once when the type is initialized, from PACKAGE_NAME declared above it;
        /// assigning PACKAGE_NAME later leaves INTENT unchanged.
        /// </summary>
        public static string INTENT = PACKAGE_NAME + ".";
        public static bool MENU_DEBUG = false;
        public static bool DEBUG_FEATURES = true;
        public static bool DEBUG_NO_FIRST_USE = false;
        public static int DEBUG_APP_STATUS_VALUE = 1;
        public static bool LOG_HTTP_PACKETS = false;
        public static bool HTTP_COMPRESS = false;

        // Sync adapter
        public static bool REGISTER_PERIODIC_TASK = false;
        public static bool SYNC_ADAPTER_LOGIN_ACTIVITY = false;
        public static bool SYNC_ADAPTER_ADD_ACCOUNT_WITH_LOGIN = false;
        public static bool SYNC_ADAPTER_ONLY_REGISTER = true;
        public static bool ENABLE_NOTIFICATION_AT_FIRST_BOOT = false;
        public static bool SYNC_ACCOUNT_ALLOW_REMOVAL = true;
        public static bool MULTIMEDIA_MULTISELECTION = false;

        public static String AUTO_COMPLETE_EMAIL = "";
        public static String BLOWFISH_PRIVATE_KEY = "";

		//--------------------------------
		/// <summary>
		/// Reads the parameters of the "Main" section of the given resource
		/// </summary>
		/// <param name="a_RessourceName"></param>
		
		protected internal virtual void parse(string a_RessourceName)
		{
                // XmlXapResolver loads the named resource from the application package. The using
                // block closes the reader even when parameter throws part way through, and the
                // entries applied before the failure stay in place.
                using ( XmlReader reader = XmlReader.Create( a_RessourceName, new XmlReaderSettings { XmlResolver = new XmlXapResolver() } ) )
                {
                    // True only between a Main start tag and its end tag, so entries outside Main
                    // are skipped.
                    bool mainTag = false;
                    string name = null;
                    while( reader.Read() )
                    {
                        switch( reader.NodeType )
                        {
                            case XmlNodeType.Element:
                                // string.Compare is case-sensitive, so only an element named
                                // exactly Main opens the section.
                                if( string.Compare( reader.Name, "Main" ) == 0 )
                                {
                                    mainTag = true;
                                }
                                else if( reader.AttributeCount > 0 )
                                {
                                    if( mainTag )
                                    {
                                        name = reader.Name;
                                        // Only the first attribute is examined. An element Debug
                                        // whose first attribute is value="true" calls parameter
                                        // with Debug and true, while an element whose first
                                        // attribute has another name is skipped even if it also
                                        // carries value. Elements nested at any depth inside Main
                                        // are handled the same way.
                                        reader.MoveToAttribute( 0 );
                                        if( string.Compare( reader.Name, "value" ) == 0 )
                                        {
                                            // The call is virtual, so while an AppConfig is being
                                            // constructed it reaches the override there, which
                                            // then chains back to this class.
                                            parameter( name, reader.Value );
                                        }
                                    }
                                }
                                break;

                            case XmlNodeType.EndElement:
                                // Clearing the flag here stops elements after the section from
                                // being read.
                                if( string.Compare( reader.Name, "Main" ) == 0 )
                                {
                                    mainTag = false;
                                }
                                break;

                            case XmlNodeType.Document:
                                break;
                        }
                    }
                }
            
        }

        /// <summary>
        /// Each branch upper-cases both sides, so keys match in any letter case, and the first
        /// matching branch wins. Boolean keys go through Convert.ToBoolean, which throws
        /// FormatException for any text other than true or false.
        /// </summary>
        public virtual void parameter(string a_Name, string a_Value)
        {
            if (a_Name.ToUpper().Equals("Debug".ToUpper()))
            {
                DEBUG = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("Verbose".ToUpper()))
            {
                VERBOSE = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("RegisterPeriodictask".ToUpper()))
            {
                REGISTER_PERIODIC_TASK = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("LogHttpPackets".ToUpper()))
            {
                LOG_HTTP_PACKETS = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("HttpCompress".ToUpper()))
            {
                HTTP_COMPRESS = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("AutoCompleteEmail".ToUpper()))
            {
                AUTO_COMPLETE_EMAIL = a_Value;
            }
            else if (a_Name.ToUpper().Equals("SyncAdapterLoginActivity".ToUpper()))
            {
                SYNC_ADAPTER_LOGIN_ACTIVITY = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("SyncAdapterAddAccountWithLogin".ToUpper()))
            {
                SYNC_ADAPTER_ADD_ACCOUNT_WITH_LOGIN = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("MenuDebug".ToUpper()))
            {
                MENU_DEBUG = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("DebugFeatures".ToUpper()))
            {
                DEBUG_FEATURES = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("BlowfishPrivateKey".ToUpper()))
            {
                BLOWFISH_PRIVATE_KEY = a_Value;
            }
            else if (a_Name.ToUpper().Equals("NoFirstUse".ToUpper()))
            {
                DEBUG_NO_FIRST_USE = System.Convert.ToBoolean(a_Value);
            }
            else if (a_Name.ToUpper().Equals("EnableNotificationAtFirstBoot".ToUpper()))
            {
                // This key and AllowSyncAdapterRemoval compare text instead of converting it. Any
                // value other than true, ignoring case and including one with spaces around it,
                // gives false without throwing, but a null value throws NullReferenceException
                // from ToUpper.
                ENABLE_NOTIFICATION_AT_FIRST_BOOT = "true".ToUpper().Equals(a_Value.ToUpper());
            }
            else if (a_Name.ToUpper().Equals("AllowSyncAdapterRemoval".ToUpper()))
            {
                SYNC_ACCOUNT_ALLOW_REMOVAL = "true".ToUpper().Equals(a_Value.ToUpper());
            }
            else if (a_Name.ToUpper().Equals("MultimediaMultiSelection".ToUpper()))
            {
                MULTIMEDIA_MULTISELECTION= System.Convert.ToBoolean(a_Value);
            }
            
        }
    }
}
