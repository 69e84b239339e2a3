/*
 * Static helpers that let client-side code query and command the sync service through an
 * IPhonebackupClient, using the action constants inherited from SyncCoreServices. Every call
 * builds an Intent whose action names the request and whose extras carry the arguments. Commands
 * go one way through sendBroadcastToService. Queries go through getBroadcastFromService with a
 * request intent and a reply intent, and the answer is read back from the reply's extras with a
 * caller-side fallback value. Some methods return a neutral value when the client is null; the
 * others need a non-null client and will throw NullReferenceException otherwise.
 */
using com.tortatra.app;
using com.tortatra.basis;
using com.tortatra.service.sync;
using com.tortatra.utils;
using Microsoft.Phone.Shell;
using System;
using System.Linq;

namespace com.tortatra.service.phonebackupClient
{
    /// <summary>
    /// PhonebackupSyncCoreServices
    /// Description : Class des services de synchronisation de whitelabel
    /// 
    /// </summary>
    public class PhonebackupSyncCoreServices : SyncCoreServices
    {
        /// <summary>
        /// TAG
        /// </summary>
        private const string TAG = "PhonebackupSyncCoreServices - ";

        #region Sync Temporary Services

        /// This method checks whether a synchronisation is running
        /// 
        /// @return true if a synchronisation is running
        public static bool isSyncing(IPhonebackupClient a_Client)
        {
            // A null client means no service to ask, so the method reports that no sync is running
            // instead of throwing.
            if (a_Client != null)
            {
                // The request and the reply share the same action so the service can tell which
                // question the reply answers.
                Intent inIntent = new Intent(SyncCoreServices.ACTION_IS_SYNC_STARTED);
                Intent outIntent = new Intent(SyncCoreServices.ACTION_IS_SYNC_STARTED);

                // The int status returned by the exchange is ignored; only the reply's extras are
                // used.
                a_Client.getBroadcastFromService(inIntent, outIntent);
                // If the service did not write "syncStarted" into the reply, the false fallback
                // makes the answer "not syncing". PhonebackupClient.SuspendService polls this
                // every 250 ms after stopSync until it turns false.
                return outIntent.getBooleanExtra("syncStarted", false);
            }

            return false;
        }


        #endregion Sync Temporary Services

        #region Synchronisation settings services

        /// <summary>
        /// Phonebackup Product Temporary Services
        /// @param a_Client
        /// @return
        /// </summary>
        public static Boolean syncBackupProduct(IPhonebackupClient a_Client)
        {
            if (a_Client != null)
            {
                // The preference key is sent exactly as written; the default travels in the
                // request as well as being used locally below.
                Intent inIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE)
                                        .putExtra("PreferenceName", "backpupproduct")
                                        .putExtra("PreferenceDefaultValue", false);

                Intent outIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE);

                a_Client.getBroadcastFromService(inIntent, outIntent);

                // Convert.ToBoolean accepts a bool, a "true"/"false" string or a number (non-zero
                // is true), and maps null to false; other strings throw FormatException.
                Object oSyncValue = outIntent.getExtra("PreferenceValue", false);
                return System.Convert.ToBoolean(oSyncValue);
            }

            return false;
        }

        /**
         * PHONEBACKUP : GET MAX PHOTO SIZE
         * @param IPhonebackupClient a_Client
         * @return
         */
        public static long syncMaxPhotoSize(IPhonebackupClient a_Client)
        {
            // Same preference round trip as syncBackupProduct, but for a numeric limit with 0 as
            // both request default and local fallback.
            if (a_Client != null)
            {
                Intent inIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE)
                            .putExtra("PreferenceName", "maxphotosize")
                            .putExtra("PreferenceDefaultValue", 0);

                Intent outIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE);

                a_Client.getBroadcastFromService(inIntent, outIntent);

                Object prefValue = outIntent.getExtra("PreferenceValue", 0);
                // The boxed value may be an int, long or numeric string; Convert.ToInt64 widens
                // it, and a non-numeric string throws FormatException.
                return Convert.ToInt64(prefValue);
            }

            return 0;
        }

        /**
         * PHONEBACKUP : GET MAX VIDEO SIZE
         * @param IPhonebackupClient a_Client
         * @return
         */
        public static long syncMaxVideoSize(IPhonebackupClient a_Client)
        {
            // Mirrors syncMaxPhotoSize for the "maxvideosize" key; returns 0 for a null client.
            if (a_Client != null)
            {
                Intent inIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE)
                            .putExtra("PreferenceName", "maxvideosize")
                            .putExtra("PreferenceDefaultValue", 0);

                Intent outIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE);

                a_Client.getBroadcastFromService(inIntent, outIntent);

                Object prefValue = outIntent.getExtra("PreferenceValue", 0);
                return Convert.ToInt64(prefValue);
            }

            return 0;
        }

        /**
        PHONEBACKUP : GET MAX FILE SIZE
        @param IPhonebackupClient a_Client
        @return
        */
        public static long syncMaxFileSize(IPhonebackupClient a_Client)
        {
            // Mirrors syncMaxPhotoSize for the "maxfilesize" key; returns 0 for a null client.
            if (a_Client != null)
            {
                Intent inIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE)
                            .putExtra("PreferenceName", "maxfilesize")
                            .putExtra("PreferenceDefaultValue", 0);

                Intent outIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE);

                a_Client.getBroadcastFromService(inIntent, outIntent);

                Object prefValue = outIntent.getExtra("PreferenceValue", 0);
                return Convert.ToInt64(prefValue);
            }

            return 0;
        }

        /// <summary>
        /// PHONEBACKUP : GET SERVER URL
        /// @param a_Client pointer on client side
        /// </summary>
        public static String getServerUrl(IPhonebackupClient a_Client)
        {
            // Unlike the size getters this method has no null check, so a_Client must be non-null.
            Intent inIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE)
                      .putExtra("PreferenceName", "syncserverurl")
                      .putExtra("PreferenceDefaultValue", "");

            Intent outIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE);

            a_Client.getBroadcastFromService(inIntent, outIntent);

            Object prefValue = outIntent.getExtra("PreferenceValue", "");
            // Convert.ToString turns a null reply value into an empty string, so callers get ""
            // rather than null when nothing is stored.
            String strRet = Convert.ToString(prefValue);

            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP_SRV", TAG + "getServerUrl - strRet " + strRet);
            }
            return strRet;
        }

        /**
         * PHONEBACKUP : GET SERVER URL WIFI
         * @param a_Client pointer on client side
         * @return
         */
        public static String getServerUrlWifi(IPhonebackupClient a_Client)
        {
            // Reads the Wi-Fi specific URL first; also needs a non-null client.
            Intent inIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE)
                      .putExtra("PreferenceName", "syncserverurlwifi")
                      .putExtra("PreferenceDefaultValue", "");
            Intent outIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE);

            a_Client.getBroadcastFromService(inIntent, outIntent);

            Object prefValue = outIntent.getExtra("PreferenceValue", "");
            String strRet = Convert.ToString(prefValue);

            // An empty Wi-Fi URL means none is configured, so the general server URL is used.
            // Example: "syncserverurlwifi" empty and "syncserverurl" set returns the general URL,
            // at the cost of a second round trip.
            if (TextUtils.isEmpty(strRet))
            {
                strRet = PhonebackupSyncCoreServices.getServerUrl(a_Client);
            }

            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP_SRV", TAG + "getServerUrlWifi - strRet " + strRet);
            }
            return strRet;
        }

        /**
        PHONEBACKUP : GET SYNC WHILE ROAMING
        @param a_Client pointer on client side
        @return
        */
        public static Boolean syncWhileRoaming(IPhonebackupClient a_Client)
        {
            // Defaults to true, so roaming sync is allowed unless the stored preference says
            // otherwise.
            Intent inIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE)
                        .putExtra("PreferenceName", "roaming")
                        .putExtra("PreferenceDefaultValue", true);
            Intent outIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE);

            a_Client.getBroadcastFromService(inIntent, outIntent);

            // The same true fallback applies locally if the reply carries no value.
            Object oSyncValue = outIntent.getExtra("PreferenceValue", true);
            Boolean bRet = System.Convert.ToBoolean(oSyncValue);

            // The branch only changes which debug line is logged; the result equals bRet.
            if (bRet)
            {
                if (BAppConfig.DEBUG)
                {
                    Log.d("PHONEBACKUP_SRV", TAG + "syncWhileRoaming = true");
                }
                return true;
            }

            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP_SRV", TAG + "syncWhileRoaming = false");
            }
            return false;
        }

        #endregion Synchronisation settings services

        /**
	    PHONEBACKUP : ENABLE AUTO SYNC
	    @param a_Client pointer on client side
	    @param a_Syncable true id syncable
	    */
        protected static void enableSyncable(IPhonebackupClient a_Client, bool a_Syncable)
        {
            // Reads the once-per-day reminder preference; when none is stored the service is asked
            // to fall back to REMINDER_NONE.
            Object oSyncValue = PhonebackupSyncCoreServices.getPreference(a_Client, "synconceperday", SyncCoreServices.REMINDER_NONE);

            bool bAutoSync = false;
            // Only FormatException is caught; an OverflowException or InvalidCastException from
            // Convert.ToInt32 propagates to the caller.
            try
            {
                // Auto sync is switched on only when the stored value converts to 0. Example: 0 or
                // "0" gives true, "1" gives false.
                bAutoSync = Convert.ToInt32(oSyncValue) == 0;
            }
            catch (FormatException)
            {
                // A stored value that is not a number leaves auto sync off.
            }
            // The syncable flag passes through unchanged; only the auto-sync flag is derived from
            // the preference.
            enableAutoSync(a_Client, bAutoSync, a_Syncable);
        }

        /// <summary>
        /// Sends both flags in one broadcast so the service gets them together; the method does not
        /// wait for any reply.
        /// </summary>
        protected static void enableAutoSync(IPhonebackupClient a_Client, bool a_AutoSync, bool a_Syncable)
        {
            // A null client makes this a silent no-op.
            if (a_Client != null)
            {
                a_Client.sendBroadcastToService(new Intent(SyncCoreServices.ACTION_ENABLE_AUTO_SYNC)
                                            .putExtra("autosync", a_AutoSync)
                                            .putExtra("syncable", a_Syncable));
            }
        }

        /// <summary> This method try to set a preference to the remote SyncService.
        /// @param a_PreferenceName the preference name
        /// @param a_PreferenceValue the preference value
        public static void setPreference(IPhonebackupClient a_Client, string a_PreferenceName, Object a_PreferenceValue)
        {
            // One-way write with no reply or status, so the caller cannot confirm the value was
            // stored. No null check on a_Client.
            a_Client.sendBroadcastToService(new Intent(SyncCoreServices.ACTION_SET_PREFERENCE)
                                        .putExtra("PreferenceName", a_PreferenceName)
                                        .putExtra("PreferenceValue", a_PreferenceValue));
        }

        /// <summary> This metod try to get a preference from the remote SyncService.
        /// @param a_PreferenceName the preference name
        /// @param a_DefaultValue the default value returned if no preference found
        public static Object getNativePreference(IPhonebackupClient a_Client, string a_PreferenceName, Object a_DefaultValue)
        {
            // Same shape as getPreference but uses ACTION_GET_NATIVE_PREFERENCE, so the service
            // resolves the name through its native store. PhonebackupClient.readScheduleMode reads
            // "backupmode" this way.
            Intent inIntent = new Intent(SyncCoreServices.ACTION_GET_NATIVE_PREFERENCE)
                                        .putExtra("PreferenceName", a_PreferenceName)
                                        .putExtra("PreferenceDefaultValue", a_DefaultValue);
            Intent outIntent = new Intent(SyncCoreServices.ACTION_GET_NATIVE_PREFERENCE);

            a_Client.getBroadcastFromService(inIntent, outIntent);

            // The caller's default is both sent to the service and used as the local fallback, so
            // the result is the stored value or a_DefaultValue, boxed as object.
            return outIntent.getExtra("PreferenceValue", a_DefaultValue);
        }

        /// <summary> This metod try to get a preference from the remote SyncService.
        /// @param a_PreferenceName the preference name
        /// @param a_DefaultValue the default value returned if no preference found
        public static Object getPreference(IPhonebackupClient a_Client, string a_PreferenceName, Object a_DefaultValue)
        {
            Intent inIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE)
                                        .putExtra("PreferenceName", a_PreferenceName)
                                        .putExtra("PreferenceDefaultValue", a_DefaultValue);
            Intent outIntent = new Intent(SyncCoreServices.ACTION_GET_PREFERENCE);

            a_Client.getBroadcastFromService(inIntent, outIntent);

            // Returns the raw boxed value; callers convert it, as enableSyncable and setCredential
            // do.
            return outIntent.getExtra("PreferenceValue", a_DefaultValue);
        }

        /// <summary> This metod try to get a configuration parameter from the remote SyncService.
        /// @param a_ConfigurationParameterName the configuration parameter name
        /// @param a_DefaultValue the default value returned if no configuration parameter found
        public static Object getConfigurationParameter(IPhonebackupClient a_Client, ConfigurationParameterKeys a_ConfigurationParameterName, Object a_DefaultValue)
        {
            // Only the key goes to the service; the default is never sent and serves only as the
            // local fallback below.
            Intent inIntent = new Intent(SyncCoreServices.ACTION_GET_CONFIGURATION_PARAMETER)
                                        .putExtra("ConfigurationParameterName", a_ConfigurationParameterName);
            Intent outIntent = new Intent(SyncCoreServices.ACTION_GET_CONFIGURATION_PARAMETER);

            a_Client.getBroadcastFromService(inIntent, outIntent);

            // The reply uses "ConfigurationParameterValue", a different extra name from the
            // preference getters' "PreferenceValue".
            return outIntent.getExtra("ConfigurationParameterValue", a_DefaultValue);
        }

        /// <summary> Method clean the Sync Service
        public static void cleanService(IPhonebackupClient a_Client)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "PhonebackupSyncCoreServices - cleanService");
            }

            // Clean requests are built through SyncIntent and only its wrapped mIntent is sent.
            a_Client.sendBroadcastToService(new SyncIntent(SyncCoreServices.ACTION_CLEAN_SERVICE).mIntent);
        }

        /// <summary> Method clean the Sync Service mapping
        public static void cleanMapping(IPhonebackupClient a_Client)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "PhonebackupSyncCoreServices - cleanMapping");
            }

            // Fire-and-forget like cleanService; completion is not reported back.
            a_Client.sendBroadcastToService(new SyncIntent(SyncCoreServices.ACTION_CLEAN_MAPPING).mIntent);
        }

        /// <summary> Method clean the Sync Service PIM persistant info
        public static void cleanPersistentInfos(IPhonebackupClient a_Client)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "PhonebackupSyncCoreServices - cleanPersistentInfos");
            }

            // Same pattern as cleanService with the persistent-info action.
            a_Client.sendBroadcastToService(new SyncIntent(SyncCoreServices.ACTION_CLEAN_PERSISTENT_INFOS).mIntent);
        }

        /// <summary>  Method clean the Sync Service Suspended info
        public static void cleanSuspendedInfos(IPhonebackupClient a_Client)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "PhonebackupSyncCoreServices - cleanPersistentInfos");
            }

            // Same pattern as cleanService with the suspended-info action.
            a_Client.sendBroadcastToService(new SyncIntent(SyncCoreServices.ACTION_CLEAN_SUSPENDED_INFOS).mIntent);
        }

        /// <summary> Method clean the Sync Service
        public static void cleanWBXMLLogs(IPhonebackupClient a_Client)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "PhonebackupSyncCoreServices - cleanWBXMLLogs");
            }

            // Same pattern as cleanService with the WBXML-log action.
            a_Client.sendBroadcastToService(new SyncIntent(SyncCoreServices.ACTION_CLEAN_WBXML_LOGS).mIntent);
        }

        /// <summary> Method to clean sync history
        public static void cleanHistory(IPhonebackupClient a_Client)
        {
            // Unlike the other clean calls this one sends a plain Intent rather than a SyncIntent.
            a_Client.sendBroadcastToService(new Intent(SyncCoreServices.ACTION_CLEAN_SYNC_HISTORY));
        }

        /// <summary> Method to get sync history
        public static int getSyncHistory(IPhonebackupClient a_Client, Intent a_OutIntent, int a_id)
        {
            // Create Sending Intent
            Intent inIntent = new Intent(SyncCoreServices.ACTION_GET_SYNC_HISTORY);

            // The id selects which history entry the service writes into the caller's reply
            // intent.
            inIntent.putExtra("SyncHistoryId", a_id);

            // The caller owns a_OutIntent and reads the history from its extras afterwards; the
            // int is the exchange status.
            return a_Client.getBroadcastFromService(inIntent, a_OutIntent);
        }

        /// <summary> Method to get sync history
        public static int getSyncHistoryDates(IPhonebackupClient a_Client, Intent a_OutIntent)
        {
            // The request carries no extras; the dates come back in the caller's intent.
            return a_Client.getBroadcastFromService(
                    new Intent(SyncCoreServices.ACTION_GET_SYNC_HISTORY_DATES),
                    a_OutIntent);
        }

        /// <summary> Method to reset sync schedule
        public static void resetSchedule(IPhonebackupClient a_Client, Boolean a_FirstTime)
        {
            // firstTime is passed so the service can tell an initial schedule from a later reset.
            a_Client.sendBroadcastToService(new Intent(SyncCoreServices.ACTION_SET_SCHEDULE)
                                            .putExtra("firstTime", a_FirstTime));
        }

        /// <summary> Method to get sync account
        public static int getSyncAccount(IPhonebackupClient a_Client, Intent a_OutIntent)
        {
            // Setting the action on the caller's reply intent first lets any Intent be passed in
            // and still match the request.
            a_OutIntent.setAction(SyncCoreServices.ACTION_GET_SYNC_ACCOUNT);

            return a_Client.getBroadcastFromService(new Intent(SyncCoreServices.ACTION_GET_SYNC_ACCOUNT), a_OutIntent);
        }

        /// <summary> Method to set sync account
        public static int setSyncAccount(IPhonebackupClient a_Client, Intent a_InIntent)
        {
            // Create Sending Intent
            Intent outIntent = new Intent(SyncCoreServices.ACTION_SET_SYNC_ACCOUNT);

            // The caller's intent is the request, so it must carry the set-account action and
            // account extras, as setCredential builds. The local reply intent is discarded and
            // only the status is returned.
            return a_Client.getBroadcastFromService(a_InIntent, outIntent);
        }

        /// <summary> Method to check sim swap
        public static void getSimSwap(IPhonebackupClient a_Client)
        {
            // One-way; this asks the service to check for a SIM swap and returns nothing.
            a_Client.sendBroadcastToService(new Intent(SyncCoreServices.ACTION_CHECK_SIM_SWAP));
        }

        /// <summary> Method to save new sim number
        public static void saveSimNumber(IPhonebackupClient a_Client)
        {
            a_Client.sendBroadcastToService(new Intent(SyncCoreServices.ACTION_SAVE_SIM_NUMBER));
        }

        /// <summary> Method to reset sim swap
        public static void resetSimSwap(IPhonebackupClient a_Client)
        {
            a_Client.sendBroadcastToService(new Intent(SyncCoreServices.ACTION_RESET_SIM_SWAP));
        }

        /// <summary> This method try to launch a sync.
        public static Boolean startSync(IPhonebackupClient a_Client, SyncIntent a_SyncIntent)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "PhonebackupSyncCoreServices - startSync");
            }
            // Both arguments must be non-null; otherwise nothing is sent and false is returned.
            if (a_Client != null && a_SyncIntent != null)
            {
                // Returns whatever sendBroadcastToService reports; PhonebackupClient's
                // implementation always reports true, so true means sent, not that a sync started.
                return a_Client.sendBroadcastToService(a_SyncIntent.mIntent);
            }
            else
            {
                if (BAppConfig.DEBUG)
                {
                    Log.d("PHONEBACKUP", "PhonebackupSyncCoreServices - startSync sync seesion invalid");
                }
            }

            return false;
        }

        /// <summary> This method try to stop current synchro if any.
        public static void stopSync(IPhonebackupClient a_Client, Boolean a_ForceCloseConnection)
        {
            // No null check on a_Client, unlike startSync.
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "PhonebackupSyncCoreServices - stopSync");
            }

            // closeconnection travels as a sync parameter on the SyncIntent. The call returns at
            // once, so callers that need the sync finished poll isSyncing, as SuspendService does.
            a_Client.sendBroadcastToService(new SyncIntent(SyncCoreServices.ACTION_STOP_SYNC)
                                                .setSyncParameter("closeconnection", a_ForceCloseConnection).mIntent);
        }

        /// <summary> This method set credential for next sync
        public static void setCredential(IPhonebackupClient a_Client, String a_login, String a_password)
        {
            // With no stored value the false fallback means the credentials are pushed.
            Object oRemember = PhonebackupSyncCoreServices.getPreference(a_Client, "remembercredential", false);

            // The account is pushed only when "remembercredential" is false; when true, this call
            // changes nothing.
            if (!Convert.ToBoolean(oRemember))
            {
                Intent intent = new Intent(SyncCoreServices.ACTION_SET_SYNC_ACCOUNT);

                // Extra names are used as they stand, since the service side looks them up by
                // these exact strings.
                intent.putExtra("SyncAccountLogin", a_login);
                intent.putExtra("SyncAccontPassword", a_password);

                // Goes through setSyncAccount, so the status it returns is dropped here.
                PhonebackupSyncCoreServices.setSyncAccount(a_Client, intent);
            }
        }

        /// <summary>
        /// Writes the mode under "paramtransfertmode", the same key that transfertMode reads back.
        /// </summary>
        public static void setTransfertMode(IPhonebackupClient a_Client, int a_transfertMode)
        {
            a_Client.sendBroadcastToService(new Intent(SyncCoreServices.ACTION_SET_TRANSFERT_MODE)
                                                .putExtra("paramtransfertmode", a_transfertMode));
        }

        /// <summary>
        /// Round trip that returns the service's current transfer mode as an int.
        /// </summary>
        public static int transfertMode(IPhonebackupClient a_Client)
        {
            if (a_Client != null)
            {
                Intent inIntent = new Intent(SyncCoreServices.ACTION_TRANSFERT_MODE);
                Intent outIntent = new Intent(SyncCoreServices.ACTION_TRANSFERT_MODE);

                a_Client.getBroadcastFromService(inIntent, outIntent);
                // 0 is returned when the service leaves the extra unset, the same as for a null
                // client.
                return outIntent.getIntExtra("paramtransfertmode", 0);
            }

            return 0;
        }
    }
}
