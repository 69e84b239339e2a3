/*
 * Tracks the device's SIM identity and network state and answers other components through
 * broadcast intents. onCreate reads configuration, registers for SIM-related intent actions and
 * for network events, and loads the previously stored SIM number. onStart then builds a cellular
 * manager from a configured class and assembly. That manager's change events fill in the MCC/MNC,
 * the IMSI-derived SIM number, the MSISDN and the IMEI. onReceiveIntent answers from these cached
 * values, and a nested share object exposes network type, roaming, the swap flag and the IMEI to
 * other services, reading the platform on demand.
 */
using System;
using System.Collections.Generic;
using com.tortatra.basis;
using com.tortatra.app;
using static com.tortatra.service.impl.NetworkManager;
using System.Threading;
using Microsoft.Phone.Net.NetworkInformation;
using com.tortatra.service.sync;
using com.tortatra.tools;
using System.Globalization;
using com.tortatra.utils;
using System.Net;

namespace com.tortatra.service.impl
{
    /// <summary>
    /// Acts as a service component, a network event listener and an intent receiver at once; close
    /// undoes the registrations made in onCreate and onStart.
    /// </summary>
    public class PhoneStateManager : BAbstractServiceComponent, NetworkEventListener, IIntentReceiver
    {
        private const string TAG = "PhoneStateManager - ";

        /// <summary>
        /// Name under which onCreate creates the PhoneStateShareObject.
        /// </summary>
        public const string PHONESTATE_SHARE_OBJECT = "PhoneStateShareObject";
        public const int DEBUG_SIM_MCC_VALUE = 208;
        public const int DEBUG_SIM_MNC_VALUE = 1;
        public const string EMULATOR_MCC_MNC = "310260";

        /// <summary>
        /// MCC prefixes that sendSimMcc compares with the first three characters of mSimMccMnc to
        /// choose an internal country code from 1 to 4.
        /// </summary>
        public const String SIM_MCC_208 = "208";
        public const String SIM_MCC_647 = "647";
        public const String SIM_MCC_214 = "214";
        public const String SIM_MCC_234 = "234";
        public const String SIM_MCC_260 = "260";

        /// <summary>
        /// Action names are built at type initialization by prefixing BAppConfig.INTENT;
        /// networkConnected broadcasts ACTION_3G_NETWORK_ACTIVATED.
        /// </summary>
        public static string ACTION_DEACTIVATE_WIFI = BAppConfig.INTENT + "service.impl.PhoneStateManager.deactivatewifi";
        public static string ACTION_ACTIVATE_WIFI = BAppConfig.INTENT + "service.impl.PhoneStateManager.activatewifi";
        public static string ACTION_3G_NETWORK_ACTIVATED = BAppConfig.INTENT + "service.impl.PhoneStateManager.3gnetworkactivated";

        /// <summary>
        /// Static state for the one pending host-name lookup: the callback stores its result and
        /// then sets the event that resolveNameInterface waits on.
        /// </summary>
        protected internal static NameResolutionResult mNameResolutionResult;
        protected internal static ManualResetEvent mNameResolutionDone;
        private static readonly object mNameResolutionLock = new object();

        protected internal Context mContext;
        protected internal PhoneStateShareObject mPhoneStateShareObject;

        private INetworkEventRegister mNetworkEventRegister;

        /// <summary>
        /// mSimNumberReady gates replies to ACTION_CHECK_SIM_SWAP and mSimMccReady gates the MCC
        /// replies; both start false and the IMSI handler sets them, while a configuration change
        /// clears mSimNumberReady again.
        /// </summary>
        protected bool mSimNumberReady;
        protected bool mSimMccReady;
        protected bool mSimSwap;
        /// <summary>
        /// MCC and MNC joined into one string by the IMSI handler; stays empty until the cellular
        /// manager reports both.
        /// </summary>
        protected string mSimMccMnc = "";
        /// <summary>
        /// Stored SIM number, loaded once in onCreate; nothing in this class updates it later, so
        /// every IMSI event compares against the value read at creation.
        /// </summary>
        protected string mOldSimNumber = "";
        /// <summary>
        /// Part of the IMSI after the MCC and MNC, or null when the IMSI is too short to hold more
        /// than that prefix.
        /// </summary>
        protected string mSimNumber = "";
        protected string mMsisdn = "";
        /// <summary>
        /// Guards close so the intent receiver is unregistered at most once.
        /// </summary>
        protected bool mRegistered;
        private String mImei;

        private String mCellularManagerAssembly;
        private String mCellularManagerClass;
        private ICellularmanager cellularManager;
        /// <summary>
        /// Comes from the SaveNewSimNumberOnSwap setting; when true, a detected swap also stores
        /// the new SIM number as the persisted value.
        /// </summary>
        private bool mSaveNewSimNumberOnSwap;

        public override ShareObject ShareObject
        {
            get { return mPhoneStateShareObject; }
        }

        /// <summary>
        /// Detects a connection by resolving a host name and checking which interface the lookup
        /// used, so each read blocks until the lookup callback runs.
        /// </summary>
        private bool Connected
        {
            get
            {
                NetworkInterfaceInfo networkInterface = resolveNameInterface();

                if (networkInterface == null)
                    return false;

                return (networkInterface.InterfaceType != NetworkInterfaceType.None);
            }
        }

        /// <summary>
        /// Uses the same blocking lookup as Connected; true only when the interface characteristics
        /// equal Roaming exactly, and false when no interface is returned.
        /// </summary>
        private bool Roaming
        {
            get
            {
                NetworkInterfaceInfo networkInterface = resolveNameInterface();
                if (networkInterface != null)
                {
                    if (networkInterface.Characteristics == NetworkCharacteristics.Roaming)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Reads the current interface type synchronously, without the host-name lookup.
        /// </summary>
        private bool Wifi
        {
            get
            {
                NetworkInterfaceType type = NetworkInterface.NetworkInterfaceType;

                return type == NetworkInterfaceType.Wireless80211;
            }
        }

        /// <summary>
        /// Always reports started, whether or not onStart has created a cellular manager.
        /// </summary>
        public override bool Started
        {
            get { return true; }
        }

        /// <summary>
        /// Starts an asynchronous host-name resolution for a fixed host and blocks the calling
        /// thread until HostNameResolutionCallback signals, then returns the interface the platform
        /// used; a null interface makes Connected, Roaming and isRoamingNetwork all return false.
        /// </summary>
        private static NetworkInterfaceInfo resolveNameInterface()
        {
            lock (mNameResolutionLock)
            {
                mNameResolutionDone = new ManualResetEvent(false);
                DeviceNetworkInformation.ResolveHostNameAsync(new DnsEndPoint("google.com", 0), HostNameResolutionCallback, null);

                // The result and the event are static and shared with Connected, Roaming and
                // isRoamingNetwork, so lookups are run one at a time under a shared lock.
                mNameResolutionDone.WaitOne();
                mNameResolutionDone.Reset();
                return mNameResolutionResult.NetworkInterface;
            }
        }

        /// <summary>
        /// Runs when the platform completes the lookup; the result is stored before Set so the
        /// waiting thread reads the result of this lookup.
        /// </summary>
        private static void HostNameResolutionCallback(NameResolutionResult result)
        {
            mNameResolutionResult = result;

            mNameResolutionDone.Set();
        }

        /// <summary>
        /// True only when getNetWorkType returns "wifi", which it does for a Wireless80211
        /// interface.
        /// </summary>
        public static bool isWifiNetWork(Context a_Context)
        {
            String netType = getNetWorkType(a_Context);
            if (netType != null && netType.Equals("wifi"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Given the strings getNetWorkType returns, this is true for GSM ("gprs") and CDMA
        /// ("cdma") mobile broadband; Wi-Fi, Ethernet and no interface give false.
        /// </summary>
        public static bool is3gNetWork(Context a_Context)
        {
            String netType = getNetWorkType(a_Context);
            if (netType != null && (netType.Equals("3g") || netType.Equals("edge") || netType.Equals("gprs") || netType.Equals("cdma")))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Maps the current interface type to a short lowercase name; Ethernet, None and every
        /// other type collapse to "unknown".
        /// </summary>
        public static string getNetWorkType(Context a_Context)
        {
            NetworkInterfaceType type = NetworkInterface.NetworkInterfaceType;

            switch (type)
            {
                case NetworkInterfaceType.Ethernet:
                    {
                        return "unknown";
                    }
                case NetworkInterfaceType.MobileBroadbandGsm:
                    {
                        return "gprs";
                    }
                case NetworkInterfaceType.MobileBroadbandCdma:
                    {
                        return "cdma";
                    }
                case NetworkInterfaceType.Wireless80211:
                    {
                        return "wifi";
                    }
                case NetworkInterfaceType.None:
                    {
                        return "unknown";
                    }
                default:
                    {
                        return "unknown";
                    }
            }
        }

        /// <summary>
        /// Static form of Roaming that also blocks on the host-name lookup; a null interface gives
        /// false.
        /// </summary>
        public static bool isRoamingNetwork(Context a_Context)
        {
            NetworkInterfaceInfo networkInterface = resolveNameInterface();
            return networkInterface != null && networkInterface.Characteristics == NetworkCharacteristics.Roaming;
        }

        /// <summary>
        /// Reads the platform's network availability flag instead of doing the host-name lookup, so
        /// unlike Connected it does not block.
        /// </summary>
        public static bool isNetworkConnected(Context a_Context)
        {
            return DeviceNetworkInformation.IsNetworkAvailable;
        }

        /// <summary>
        /// True after the IMSI handler has seen a number that differs from the stored one, until
        /// ACTION_RESET_SIM_SWAP clears it.
        /// </summary>
        protected internal virtual bool SimSwapped
        {
            get { return mSimSwap; }
        }

        /// <summary>
        /// Holds the IMEI, or the MEID when no IMEI has been reported; null until the cellular
        /// manager fires its IMEI event.
        /// </summary>
        protected internal string Imei
        {
            get { return mImei; }
        }

        /// <summary>
        /// The cellular manager names read here are what onStart uses to create it, and
        /// mOldSimNumber loaded here is the value the IMSI handler compares against, so these steps
        /// need to finish before the manager starts reporting.
        /// </summary>
        public override void onCreate(IServiceManager serviceManager, ServiceParserConfig.TServiceParameters a_ConfigParams, Dictionary<string, ShareObject> a_ShareObjects)
        {
            Dictionary<string, string> service;
            mContext = (Context)serviceManager.getContext();

            if (a_ConfigParams != null)
            {
                String saveNewSimNumber = a_ConfigParams.getString("SaveNewSimNumberOnSwap");
                // A missing setting means a swap does not save the new number; any value other
                // than true or false, in any letter case, makes bool.Parse throw.
                if (saveNewSimNumber == null)
                {
                    mSaveNewSimNumberOnSwap = false;
                }
                else
                {
                    mSaveNewSimNumberOnSwap = bool.Parse(saveNewSimNumber);
                }

                // Get CellularManager
                service = (Dictionary<string, string>)a_ConfigParams._parameters["CellularManager"];
                // The configured entry needs both an "assembly" and a "class" value; onStart logs
                // an error and creates no manager when either is empty.
                if (service != null)
                {
                    mCellularManagerAssembly = service["assembly"];
                    mCellularManagerClass = service["class"];
                }
            }

            // A single receiver handles all eight actions listed here, and onReceiveIntent
            // dispatches on the action string.
            IntentFilter filter = new IntentFilter(SyncCoreServices.ACTION_GET_SIM_MCC);

            filter.AddAction(SyncCoreServices.ACTION_CHECK_SIM_SWAP);
            filter.AddAction(SyncCoreServices.ACTION_RESET_SIM_SWAP);
            filter.AddAction(SyncCoreServices.ACTION_RESET_SIM_NUMBER);
            filter.AddAction(SyncCoreServices.ACTION_GET_SIM_MCC_AND_MNC);
            filter.AddAction(SyncCoreServices.ACTION_GET_SIM_STATE);
            filter.AddAction(SyncCoreServices.ACTION_GET_MSISDN);
            filter.AddAction(SyncCoreServices.ACTION_SAVE_SIM_NUMBER);

            mContext.registerIntentReceiver(this, filter);
            mRegistered = true;

            // The network share object is looked up by name and this instance is registered on it
            // as a listener for network events.
            mNetworkEventRegister = (INetworkEventRegister)a_ShareObjects["NetworkShareObject"];
            if (mNetworkEventRegister != null)
            {
                mNetworkEventRegister.registerNetworkEvent(this);
            }

            // Loaded before the cellular manager starts reporting, because the IMSI handler
            // compares each new SIM number with this value to detect a swap.
            mOldSimNumber = getPreviousSimNumber();

            // Passes this manager both as the enclosing instance that the properties forward to
            // and as the object handed to the ShareObject base.
            mPhoneStateShareObject = new PhoneStateShareObject(this, PHONESTATE_SHARE_OBJECT, this);
        }

        public override void onUpgrade(int a_OldVersion, int a_NewVersion)
        {
        }

        public override void onDestroy()
        {
            close();
        }

        public override object onBind(object intent)
        {
            return null;
        }

        /// <summary>
        /// Undoes the registrations from onCreate and onStart; setting cellularManager to null lets
        /// a later onStart build a new one.
        /// </summary>
        public virtual void close()
        {
            if (BAppConfig.VERBOSE)
                Log.d("PHONEBACKUP_SRV", TAG + "close");

            if (mNetworkEventRegister != null)
            {
                mNetworkEventRegister.unregisterNetworkEvent(this);
            }

            if (mRegistered)
            {
                mContext.unregisterIntentReceiver(this);
                mRegistered = false;
            }

            if (cellularManager != null)
            {
                cellularManager.Terminate();
                cellularManager = null;
            }
        }

        /// <summary>
        /// Replies go out as broadcasts. A request that arrives before mSimMccReady or
        /// mSimNumberReady is set is dropped without a reply, but the IMSI handler broadcasts the
        /// swap result on its own once a number is ready.
        /// </summary>
        public void onReceiveIntent(Intent a_Intent)
        {
            Intent intent = a_Intent;
            if ((intent.getAction().Equals(SyncCoreServices.ACTION_GET_SIM_MCC)))
            {
                if (BAppConfig.DEBUG)
                {
                    Log.v("PHONEBACKUP_SRV", TAG + "onReceive GET_SIM_MCC");
                }
                if (mSimMccReady)
                {
                    sendSimMcc(mContext);
                }
            }

            else if ((intent.getAction().Equals(SyncCoreServices.ACTION_GET_SIM_MCC_AND_MNC)))
            {
                if (BAppConfig.DEBUG)
                {
                    Log.d("PHONEBACKUP_SRV", TAG + "onReceive GET_SIM_MCC_AND_MNC");
                }
                if (mSimMccReady)
                {
                    sendSimMccMnc(mContext);
                }
            }

            else if ((intent.getAction().Equals(SyncCoreServices.ACTION_GET_SIM_STATE)))
            {
                // SIM state requests are only logged, and no reply is sent.
                if (BAppConfig.DEBUG)
                {
                    Log.d("PHONEBACKUP_SRV", TAG + "onReceive SIM_STATE_CHANGED");
                }
            }

            else if ((intent.getAction().Equals(SyncCoreServices.ACTION_CHECK_SIM_SWAP)))
            {
                if (BAppConfig.VERBOSE)
                {
                    Log.v("PHONEBACKUP_SRV", "PhoneStateManager onReceive ACTION_CHECK_SIM_SWAP");
                }
                if (mSimNumberReady)
                {
                    sendSimSwap(mContext);
                }
            }

            else if ((intent.getAction().Equals(SyncCoreServices.ACTION_RESET_SIM_SWAP)))
            {
                // Clears the swap flag and stores the current SIM number, so the new SIM's number
                // becomes the persisted value; mOldSimNumber in memory keeps its earlier value.
                setSimSwap(false, true);
            }

            else if ((intent.getAction().Equals(SyncCoreServices.ACTION_RESET_SIM_NUMBER)))
            {
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.PhoneNumber, "");
            }

            else if ((intent.getAction().Equals(SyncCoreServices.ACTION_GET_MSISDN)))
            {
                // Answered at any time; the MSISDN is an empty string until the cellular manager
                // reports a subscriber number.
                sendMsisdn(mContext);
            }

            else if ((intent.getAction().Equals(SyncCoreServices.ACTION_SAVE_SIM_NUMBER)))
            {
                // Stores the current IMSI-derived number; saveSimNumber skips it when it is empty.
                saveSimNumber();
            }
        }

        /// <summary>
        /// Sends the current swap flag as the SIM-ready result; the IMSI handler calls it each time
        /// it obtains a SIM number.
        /// </summary>
        protected internal virtual void sendSimSwap(Context a_Context)
        {
            mContext.sendBroadcast(new Intent(SyncCoreServices.ACTION_SIM_READY_RESULT).putExtra(SyncCoreServices.MESSAGE_SIM_SWAP, mSimSwap));
        }

        protected internal virtual void sendMsisdn(Context a_context)
        {
            mContext.sendBroadcast(new Intent(SyncCoreServices.ACTION_MSISDN_RESULT).putExtra(SyncCoreServices.MESSAGE_MSISDN, mMsisdn));
        }

        /// <summary>
        /// Converts the MCC into an internal country code, compares it with the code stored under
        /// "simmcc" and broadcasts it. Example: mSimMccMnc "21407" gives csMcc "214" and code 3; if
        /// 1 was stored, the codes differ, so sync info is reset, 3 is stored and 3 is broadcast.
        /// </summary>
        protected void sendSimMcc(Context a_Context)
        {
            int iCountryCode = 0;
            String csMcc = null;

            int iExistingSimMcc = PreferenceManager.getInt(a_Context, IPreferenceManager.PREFS_NAME, "simmcc", 0);

            // A value shorter than three characters leaves the code at 0, and 0 is what gets
            // broadcast.
            if (null != mSimMccMnc && mSimMccMnc.Length > 2)
            {
                csMcc = mSimMccMnc.Substring(0, 3);
                // France mcc 
                if ((String.Compare(csMcc, SIM_MCC_208, new CultureInfo("en-US"), CompareOptions.IgnoreCase) == 0) || (String.Compare(csMcc, SIM_MCC_647, new CultureInfo("en-US"), CompareOptions.IgnoreCase) == 0))
                {
                    iCountryCode = 1;
                }
                    // Europe Cluster mcc
                else if ((String.Compare(csMcc, SIM_MCC_234, new CultureInfo("en-US"), CompareOptions.IgnoreCase) == 0) || (String.Compare(csMcc, SIM_MCC_260, new CultureInfo("en-US"), CompareOptions.IgnoreCase) == 0))
                {
                    iCountryCode = 2;
                }
                    // Spain mcc
                else if ((String.Compare(csMcc, SIM_MCC_214, new CultureInfo("en-US"), CompareOptions.IgnoreCase) == 0))
                {
                    iCountryCode = 3;
                }
                else
                {
                    iCountryCode = 4;
                }
            }

            // A stored 0 means no code has been recorded yet, so the first code is saved without
            // resetting sync data.
            if (iExistingSimMcc == 0)
            {
                PreferenceManager.setInt(a_Context, IPreferenceManager.PREFS_NAME, "simmcc", iCountryCode);
            }
            else
            {
                // Any change of code, including a change to 0, resets the sync information before
                // the new code is stored.
                if (iExistingSimMcc != iCountryCode)
                {
                    if (BAppConfig.DEBUG)
                    {
                        Log.v("PHONEBACKUP_SRV", TAG + "sendSimMcc new Sim with different MCC");
                    }
                    SyncCoreServices.resetSyncInfos(mContext, true);
                    PreferenceManager.setInt(a_Context, IPreferenceManager.PREFS_NAME, "simmcc", iCountryCode);
                }
            }

            if (BAppConfig.DEBUG)
            {
                Log.v("PHONEBACKUP_SRV", TAG + "sendSimMcc internal country " + iCountryCode);
            }
            mContext.sendBroadcast(new Intent(SyncCoreServices.ACTION_SIM_MCC_RESULT).putExtra(SyncCoreServices.MESSAGE_SIM_COUNTRY, iCountryCode));
        }

        /// <summary>
        /// Splits mSimMccMnc into a three-digit MCC and the remaining MNC, then broadcasts both as
        /// integers along with the joined string. Example: "20801" gives MCC 208 and MNC "01",
        /// which is sent as 1, so the leading zero survives only in the string extra.
        /// </summary>
        protected void sendSimMccMnc(Context a_Context)
        {
            int iMcc = 0;
            int iMnc = 0;
            String csMcc = null;
            String csMnc = null;
            String csMccMnc = null;

            // With fewer than five characters the broadcast carries 0, 0 and a null string; a
            // non-digit character would make Convert.ToInt32 throw a FormatException.
            if (null != mSimMccMnc && mSimMccMnc.Length >= 5)
            {
                csMcc = mSimMccMnc.Substring(0, 3); // MCC 3 degits
                csMnc = mSimMccMnc.Substring(3); // MNC = 2 degits (India) or 3 degits (North America) of SIM
                iMcc = Convert.ToInt32(csMcc);
                iMnc = Convert.ToInt32(csMnc);
                csMccMnc = mSimMccMnc;
            }

            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP_SRV", TAG + "sendSimMccMnc country " + iMcc + ", network " + iMnc);
            }

            mContext.sendBroadcast(new Intent(SyncCoreServices.ACTION_SIM_MCC_MNC_RESULT).putExtra(
                SyncCoreServices.MESSAGE_SIM_COUNTRY, iMcc).putExtra(
                SyncCoreServices.MESSAGE_SIM_NETWORK, iMnc).putExtra(
                SyncCoreServices.MESSAGE_SIM_MCC_MNC, csMccMnc));
        }

        /// <summary>
        /// Prefers the sync engine's PhoneNumber preference; when that is empty, it falls back to
        /// the service preference and copies that value into the sync engine preference, a copy
        /// saveSimNumber skips if it is also empty.
        /// </summary>
        protected String getPreviousSimNumber()
        {
            String simNumber = SyncEngineWrapper.SyncLauncher.GetPreference(SyncEngineWrapper.PreferenceManagerKeys.PhoneNumber, "");
            if (simNumber.CompareTo("") == 0)
            {
                simNumber = PreferenceManager.getString(mContext, IPreferenceManager.PREFS_SRV_NAME, IPreferenceManager.PREFS_SRV_SIM_NUMBER, "");
                saveSimNumber(simNumber);
            }
            return simNumber;
        }

        protected void saveSimNumber()
        {
            saveSimNumber(mSimNumber);
        }

        /// <summary>
        /// Writes the sync engine's PhoneNumber preference, the same one that getPreviousSimNumber
        /// reads first.
        /// </summary>
        protected void saveSimNumber(string simNumber)
        {
            // Only an empty string is skipped, while null passes the test and is handed to
            // SetPreference. ACTION_RESET_SIM_NUMBER writes "" directly instead.
            if (simNumber == null || simNumber.Length != 0)
            {
                SyncEngineWrapper.SyncLauncher.SetPreference(SyncEngineWrapper.PreferenceManagerKeys.PhoneNumber, simNumber);
            }
        }

        /// <summary>
        /// Callers receive null, not an empty list.
        /// </summary>
        public List<IDatabaseComponent> getDatabaseComponents()
        {
            return null;
        }

        /// <summary>
        /// Creates the cellular manager once from the configured class and assembly with the
        /// current synchronization context. The handlers are attached before RegisterEvent and
        /// Initialize, so the values that Initialize reports reach them. Failures are only logged,
        /// which leaves the SIM and IMEI values unset.
        /// </summary>
        public override void onStart(object oparams)
        {
            if (cellularManager == null)
            {
                if (!String.IsNullOrEmpty(mCellularManagerAssembly) && !String.IsNullOrEmpty(mCellularManagerClass))
                {
                    cellularManager = (ICellularmanager)ClassInstanciation.instanciateClass(mCellularManagerClass, mCellularManagerAssembly, SynchronizationContext.Current);
                }
                else
                {
                    Log.e("PHONEBACKUP_SRV", TAG + "onStart : Cannot instanciate cellular manager");
                }
            }
            if (cellularManager != null)
            {
                try
                {
                    /* Add the event handler for ConfigurationChangedEvent */
                    cellularManager.ConfigurationChanged += new ConfigurationChangedEventHandler(ConfigurationChangedEventHandler);
                    /* Add the event handler for ImsiChangedEvent */
                    cellularManager.ImsiChanged += new ImsiChangedEventHandler(ImsiChangedEventHandler);
                    /* Add the event handler for SubscriberNumberChangedEvent */
                    cellularManager.SubscriberNumberChanged += new SubscriberNumbersChangedEventHandler(SubscriberNumbersChangedEventHandler);
                    /* Add the event handler for ImeiChangedEvent */
                    cellularManager.ImeiChanged += new ImeiChangedEventHandler(ImeiChangedEventHandler);
                    /* Register events */
                    cellularManager.RegisterEvent();
                    /* Trigger the notification of value */
                    cellularManager.Initialize();
                }
                catch (Exception e)
                {
                    Log.e("PHONEBACKUP_SRV", TAG + "onStart :" + e);
                }
            }
        }

        /**
         * Callback invoked when cellular configuration changed
         */
        private void ConfigurationChangedEventHandler()
        {
            /* Get the configuration */
            String conf = cellularManager.GetConfiguration();
            if (BAppConfig.DEBUG)
            {
                Log.v("PHONEBACKUP_SRV", TAG + "SimConfigurationChanged :" + conf);
            }
            // Marks the SIM number as not ready, so ACTION_CHECK_SIM_SWAP goes unanswered until
            // the next IMSI event yields a number; the configuration string is only logged.
            mSimNumberReady = false;
        }

        /**
         * Callback invoked when Msisdn changed
         */
        private void SubscriberNumbersChangedEventHandler()
        {
            /* Get the Msisdn */
            mMsisdn = cellularManager.GetSubscriberNumber();
        }

        /**
         * Callback invoked when Imei changed
         */
        private void ImeiChangedEventHandler()
        {
            /* Get the Imei */
            String imei = cellularManager.GetIMEI();
            /* Get the Meid */
            String meid = cellularManager.GetMEID();
            // Use IMEI
            if (null != imei && imei.Length > 0)
            {
                // A non-empty IMEI always replaces the stored value.
                mImei = imei;
            }
                // IMEI unavailable, Use MEID
            else if (null != meid && meid.Length > 0)
            {
                // The MEID is used only while no identifier is stored, so it never replaces an
                // IMEI received earlier.
                if (mImei == null || mImei.Length == 0)
                {
                    mImei = meid;
                }
            }
        }

        /**
         * Callback invoked when Imsi changed
         */
        private void ImsiChangedEventHandler()
        {
            /* Get the MCC */
            String mcc = cellularManager.GetMCC();
            /* Get the MNC */
            String mnc = cellularManager.GetMNC();
            /* Get the IMSI */
            String imsi = cellularManager.GetIMSI();

            if (BAppConfig.DEBUG)
            {
                Log.v("PHONEBACKUP_SRV", TAG + "ImsiVaue : mcc=" + mcc + " mnc=" + mnc + " imsi=" + imsi);
            }
            /* If MCC and MNC available */
            if (null != mcc && 0 < mcc.Length && null != mnc && 0 < mnc.Length)
            {
                // Example: mcc "208", mnc "01" and IMSI "208011234567890" give mSimMccMnc "20801"
                // and, after skipping five characters, SIM number "1234567890"; an IMSI no longer
                // than that prefix gives null.
                mSimMccMnc = mcc + mnc;
                mSimMccReady = true;

                int iMccMncLen = mcc.Length + mnc.Length;
                mSimNumber = (null != imsi && imsi.Length > iMccMncLen) ? imsi.Substring(iMccMncLen) : null;
            }
            else
            {
                // Without both MCC and MNC, the first five IMSI characters are skipped as a fixed
                // prefix, and mSimMccReady keeps its previous value.
                mSimNumber = (null != imsi && imsi.Length > 5) ? imsi.Substring(5) : null;
            }

            /* SIM Number ready */
            if (null != mSimNumber && 0 < mSimNumber.Length)
            {
                mSimNumberReady = true;

                // A swap needs a stored previous number; when none is stored, the first SIM is not
                // flagged and this handler saves nothing.
                if (mOldSimNumber != null && mOldSimNumber.Length != 0 && !mSimNumber.Equals(mOldSimNumber))
                {
                    setSimSwap(true, mSaveNewSimNumberOnSwap);
                }

                /* Notify that sim number is ready */
                sendSimSwap(mContext);
            }
        }

        /// <summary>
        /// Sets the swap flag and can also persist the current SIM number; saveSimNumber skips an
        /// empty value.
        /// </summary>
        protected void setSimSwap(bool a_SimSwapState, bool a_ShouldSaveNewSimNumber)
        {
            mSimSwap = a_SimSwapState;
            if (a_ShouldSaveNewSimNumber)
            {
                saveSimNumber(mSimNumber);
            }
        }

        /// <summary>
        /// Broadcasts ACTION_3G_NETWORK_ACTIVATED when the current interface is GSM or CDMA mobile
        /// broadband; the result depends only on NetworkInterface.NetworkInterfaceType, which
        /// getNetWorkType reads.
        /// </summary>
        public virtual void networkConnected()
        {
            if (is3gNetWork(null))
            {
                if (BAppConfig.DEBUG)
                {
                    Log.v("PHONEBACKUP_SRV", "PhoneStateManager - MyPhoneStateListener.onDataConnectionStateChanged 3G network activated");
                }
                mContext.sendBroadcast(new Intent(PhoneStateManager.ACTION_3G_NETWORK_ACTIVATED));
            }
        }

        public virtual void networkDisConnected()
        {
        }

        /// <summary>
        /// A switch is handled like a new connection, so moving onto mobile broadband also sends
        /// the broadcast.
        /// </summary>
        public virtual void networkSwitch()
        {
            networkConnected();
        }

        /// <summary>
        /// Exposes the manager's state to other services through the share object map; each
        /// property reads the enclosing manager at call time, so every read of Connected or Roaming
        /// blocks on a host-name lookup.
        /// </summary>
        public class PhoneStateShareObject : ShareObject, PhoneState
        {
            private void InitBlock(PhoneStateManager enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }

            private PhoneStateManager enclosingInstance;

            public virtual bool Wifi
            {
                get
                {
                    return Enclosing_Instance.Wifi;
                }
            }

            public virtual bool Roaming
            {
                get
                {
                    return Enclosing_Instance.Roaming;
                }
            }

            public virtual bool Connected
            {
                get
                {
                    return Enclosing_Instance.Connected;
                }
            }

            public virtual bool SimSwapped
            {
                get
                {
                    return Enclosing_Instance.SimSwapped;
                }
            }

            public virtual string Imei
            {
                get
                {
                    return Enclosing_Instance.Imei;
                }
            }

            public PhoneStateManager Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }
            }

            /// <summary>
            /// InitBlock stores the enclosing instance; it has to be non-null, or every property
            /// read throws.
            /// </summary>
            public PhoneStateShareObject(PhoneStateManager enclosingInstance, string name, object a_Object)
                : base(name, a_Object)
            {
                InitBlock(enclosingInstance);
            }
        }

        /// <summary>
        /// Contract for consumers of the share object; it has no Imei, which PhoneStateShareObject
        /// adds as a public property of its own.
        /// </summary>
        public interface PhoneState
        {
            bool Roaming
            {
                get;
            }

            bool Wifi
            {
                get;
            }

            bool Connected
            {
                get;
            }

            bool SimSwapped
            {
                get;
            }
        }
    }
}
