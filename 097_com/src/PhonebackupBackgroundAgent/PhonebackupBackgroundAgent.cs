/*
 * Runs a phone backup sync from a scheduled background agent and reacts to the sync engine's
 * progress. The constructor starts the native cellular object, whose callbacks fill in the IMEI
 * and the SIM swap fields. OnInvoke waits for those fields, builds a device id and, depending on
 * whether the task is periodic, resource intensive or an incoming network message, creates a
 * SyncLauncher and calls startSync. startSync registers this object as the engine observer, runs
 * the sync on the calling thread and uses a background task to stop it after a timeout for that
 * caller. While the sync runs, the engine reports each state to SendEvent. At the end state,
 * SendEvent stores the sync status, keeps a persistent slice counter and picks the notification to
 * show.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Scheduler;

using System.Windows.Resources;
using Microsoft.Phone.NetworkOperators;
using Microsoft.Devices;
using NativeCellular;
using PhoneBackupPrefDatabase;
using Microsoft.Phone.Info;
using System.Threading;
using SyncEngineWrapper;
using Logging;
using System.Diagnostics;
using System.Windows.Threading;
using com.tortatra.backgroundagent;
using System.Threading.Tasks;

namespace PhonebackupBackgroundAgent
{
    /// <summary>
    /// Implements INativeToManagedEngine so that the sync launcher can push engine states into
    /// SendEvent once startSync registers this instance as an observer.
    /// </summary>
    public class PhonebackupBackgroundAgent : INativeToManagedEngine
    {
        private const string TAG = "PhonebackupBackgroundAgent - ";

        protected const int TOAST_TILE = 0;
        protected const int TOAST_CONTENT_SAN = 1;
        protected const int TOAST_CONTENT_SCHEDULE = 2;

        /// <summary>
        /// Shared by all instances; the first constructor call sets it to true.
        /// </summary>
        private static volatile bool _classInitialized;
        /// <summary>
        /// Set by the SUSPENDING and SUSPENDED events and read at STATE_END, where it selects the
        /// slice counting branch and suppresses notification 4096; cleared after every end.
        /// </summary>
        private bool _suspending;

        private PeriodicTask periodicTask;
        // Name of periodic task
        string periodicTaskName = "WhiteLabelBackgroundAgent_PeriodicTask";

        string incomingMobileNetworkMessageTaskName = "WhiteLabelBackgroundAgent_IncomingMobileNetworkMessageTask";

        private ResourceIntensiveTask resourceIntensiveTask;
        // Name of Resource Intensive Task
        string resourceIntensiveTaskName = "WhiteLabelBackgroundAgent_ResourceIntensiveTask";

        /// <summary>
        /// Supplied by the constructor; every notification code chosen in SendEvent and OnInvoke
        /// goes through it.
        /// </summary>
        private IBackgroundAgentResources mBackgroundAgentResources;

        /// <summary>
        /// Recomputed on each startSync call: true for periodic and resource tasks, false for
        /// incoming requests, so the initial value is overwritten before use.
        /// </summary>
        bool stopIfNoChange = true;
        public void SendEvent(int a_SMCommand, int a_nSyncState, string a_sParam1, string a_sParam2,
                                              string a_sParam3, long a_lParam1, long a_lParam2, long a_lParam3,
                                              long a_lParam4, long a_llParam1, long a_llParam2)
        {
            // a_nSyncState is cast to SyncEngineState. Only SUSPENDING, SUSPENDED and END change
            // any state; every other case only logs, and unknown values are ignored.
            switch ((SyncEngineState)a_nSyncState)
            {
                case SyncEngineState.STATE_NOT_CONNECTED:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_NOT_CONNECTED");
                    break;
                case SyncEngineState.STATE_INITIALIZE:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_INITIALIZE");
                    
                    break;
                case SyncEngineState.STATE_CONNECTING:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_CONNECTING");
                    
                    break;
                case SyncEngineState.STATE_CONNECTED:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_CONNECTED");
                    
                    break;
                case SyncEngineState.STATE_AUTHENTICATING:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_AUTHENTICATING");
                    
                    break;
                case SyncEngineState.STATE_AUTHENTICATED:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_AUTHENTICATED");
                    
                    break;
                case SyncEngineState.STATE_COMPUTING_CHANGES:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_COMPUTING_CHANGES");

                    break;
                case SyncEngineState.STATE_SENDING_ITEMS:
                    // a_lParam2 and a_lParam3 are logged as progress, such as 3/10, followed by
                    // a_sParam2.
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_SENDING_ITEMS " + a_lParam2 + "/" + a_lParam3 + " " + a_sParam2);

                    break;
                case SyncEngineState.STATE_START_RECEIVING:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_START_RECEIVING");
                    
                    break;
                case SyncEngineState.STATE_RECEIVING_NUMBER_OF_ITEMS:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_RECEIVING_NUMBER_OF_ITEMS");
                    
                    break;
                case SyncEngineState.STATE_RECEIVING_ITEMS:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_RECEIVING_ITEMS " + a_lParam2 + "/" + a_lParam3 + " " + a_sParam2);
                    
                    break;
                case SyncEngineState.STATE_SUSPENDING:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_SUSPENDING");
                    // Kept until STATE_END, so the end handler knows the run stopped on a slice
                    // rather than finishing.
                    _suspending = true;
                    break;
                case SyncEngineState.STATE_SUSPENDED:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_SUSPENDED");
                    _suspending = true;
                    break;
                case SyncEngineState.STATE_ABORTING:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_ABORTING");
                    
                    break;
                case SyncEngineState.STATE_FINALIZING:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_FINALIZING");
                    
                    break;
				case SyncEngineState.STATE_END:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_END");
                    // a_lParam1 carries the raw native exit status. ConvertToReturnCode is called
                    // again below, so for 406 and 407 deactivateAutosync runs twice; the second
                    // call finds the mode already manual and changes nothing.
                    FlagStateManager.updateSyncStatus(ConvertToReturnCode(a_lParam1));
                    if (_suspending)
                    {
                        // The counter lives in preferences, so it survives between agent runs. A
                        // missing value starts at 0, so the first suspended end stores 1.
                        // int.Parse throws if the stored text is not a number.
                        int counterMaxSlice = int.Parse(SyncLauncher.GetPreference(PreferenceManagerKeys.BackgroundAgentCounterMaxSlices, "0"));
                        counterMaxSlice++;
                        SyncLauncher.SetPreference(PreferenceManagerKeys.BackgroundAgentCounterMaxSlices, Convert.ToString(counterMaxSlice));

                        LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "Counter Max Slice  : " + counterMaxSlice);

                        // For example, with a maximum of 3, suspended ends one to three give
                        // notification 4097 and the fourth gives 4099.
                        if (counterMaxSlice > ConfigurationParameter.BackgroundAgentMaxSlices())
                        {
                            mBackgroundAgentResources.UpdateNotification(4099);
                        }
                        else
                        {
                            mBackgroundAgentResources.UpdateNotification(4097);
                        }
                        
                        // Suspend state 2 is written only on the suspended path; the success codes
                        // below overwrite it with 0.
                        FlagStateManager.updateSyncSuspendState(2);
                    }
                   
                    // Codes 0, 8214 and 8225 reset the counter and clear the suspend, source and
                    // start flags. 8233 adds one to the counter again, so a suspended end with
                    // 8233 counts twice, and it only warns once past the maximum. 8239 changes
                    // nothing. Any other code shows 4096 unless the run was suspended.
                    switch (ConvertToReturnCode(a_lParam1))
                    {
                        case 0:
                        case 8214:
                        case 8225:
                            SyncLauncher.SetPreference(PreferenceManagerKeys.BackgroundAgentCounterMaxSlices, Convert.ToString(0));
                            mBackgroundAgentResources.UpdateNotification(4098);
                            FlagStateManager.updateSyncSuspendState(0);
                            FlagStateManager.updateSyncBackgroundAgentSource(0);
                            FlagStateManager.updateStartSyncBackgroundAgent(0);
                            break;
                        case 8233:
                            int counterMaxSliceBis = int.Parse(SyncLauncher.GetPreference(PreferenceManagerKeys.BackgroundAgentCounterMaxSlices, "0"));
                            counterMaxSliceBis++;
                            SyncLauncher.SetPreference(PreferenceManagerKeys.BackgroundAgentCounterMaxSlices, Convert.ToString(counterMaxSliceBis));

                            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "Counter Max Slice  : " + counterMaxSliceBis);

                            if (counterMaxSliceBis > ConfigurationParameter.BackgroundAgentMaxSlices())
                            {
                                mBackgroundAgentResources.UpdateNotification(4099);
                            }
                            
                            break;
                        case 8239:
                            break;
                        default:
                            if(! _suspending)
                                mBackgroundAgentResources.UpdateNotification(4096);
                            break;
                    }
                    // Cleared here so that the next run's STATE_END begins from a non-suspended
                    // state.
                    _suspending = false;
                    break;
				case SyncEngineState.STATE_CREATE_MESSAGE:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_CREATE_MESSAGE");
                    
                    break;
                case SyncEngineState.STATE_PROCESS_MESSAGE:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_PROCESS_MESSAGE");
                    
                    break;
                case SyncEngineState.STATE_SYNCING_CONNECTOR:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_SYNCING_CONNECTOR");
                    
                    break;
                case SyncEngineState.STATE_SENDING_REQUEST:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_SENDING_REQUEST");
                    
                    break;
                case SyncEngineState.STATE_ENDING_CONNECTOR:
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "SendEvent : STATE_ENDING_CURRENT_CONNECTOR");
                    break;
                default:
                    break;
                
            }
        }

        /* 
         * Converts a syncExitStatus (raw value) coming from native syncengine to a SynchroStatusCode value
         * for within managed code.
         */
        public int ConvertToReturnCode(long a_ErrorCode)
        {
            // Any raw status not listed below, including unlisted negative values, falls through
            // to this code.
            int synchroCode = 8194;

            // Several raw values share one managed code. For example, -504 and -401 both give
            // 8233, 401 and 407 both give 8209, and 20 and 30 both give 8225.
            switch (a_ErrorCode)
            {
                case 0:
                    synchroCode = 0;
                    break;
                case -504:
                case -503:
                case -502:
                case -500:
                case -417:
                case -408:
                case -404:
                case -401:
                case -50:
                    synchroCode = 8233;
                    break;
                case -403:
                    synchroCode = 8230;
                    break;
                case -12:
                    synchroCode = 8205;
                    break;
                case -5:
                    synchroCode = 8218;
                    break;
                case -1:
                case 100:
                case 101:
                    synchroCode = 8197;
                    break;
                case 10:
                    synchroCode = 8215;
                    break;
                case 20:
                case 30:
                    synchroCode = 8225;
                    break;
                case 104:
                    synchroCode = 8239;
                    break;
                case 401:
                    synchroCode = 8209;
                    break;
                case 403:
                    synchroCode = 8206;
                    break;
                case 404:
                    synchroCode = 8211;
                    break;
                case 406:
                    synchroCode = 8210;
                    // Conversion is not free of side effects: 406 and 407 may also switch the
                    // saved backup mode to manual.
                    deactivateAutosync();
                    break;
                case 407:
                    synchroCode = 8209;
                    deactivateAutosync();
                    break;
                case 420:
                    synchroCode = 8224;
                    break;
                case 425:
                    synchroCode = 8208;
                    break;
                case 500:
                    synchroCode = 8200;
                    break;
                case 503:
                    synchroCode = 8226;
                    break;
                case 511:
                    synchroCode = 8213;
                    break;
                case 601:
                    synchroCode = 8220;
                    break;
                case 602:
                    synchroCode = 8221;
                    break;
                default:
                    synchroCode = 8194;
                    break;
            }

            return synchroCode;
        }

        /// <summary>
        /// Starts the cellular object before storing the resources and setting up logging. Its
        /// callbacks may fire at any time after this, filling mImei and the SIM swap fields that
        /// OnInvoke polls.
        /// </summary>
        public PhonebackupBackgroundAgent(IBackgroundAgentResources a_BackgroundAgentResources)
        {
            if (!_classInitialized)
            {
               
                _classInitialized = true;
            }

            cellularInitialization();

            mBackgroundAgentResources = a_BackgroundAgentResources;

            // Logging settings are static, process-wide state and are reapplied on every
            // construction: errors, warnings and traces go to a file with timestamps.
            LoggingHelper.SetZone(ZONE_TYPE.ZONE_ERROR | ZONE_TYPE.ZONE_WARNING | ZONE_TYPE.ZONE_TRACE);
            LoggingHelper.LogToFile = true;
            LoggingHelper.ShowTimestamp = true;
            LoggingHelper.ShowMemoryUsage = false;
            LoggingHelper.ShowProcThreadId = false;
            DeviceHelper.SetProductType(ConfigurationParameter.GetProductLineSync());

        }


        /// <summary>
        /// Created in OnInvoke for each run, used by startSync and set back to null in startSync's
        /// finally block, so each launcher serves exactly one sync.
        /// </summary>
        private SyncLauncher mSyncLauncher = null;
        /// <summary>
        /// Needs mSyncLauncher created and stopWatch set by OnInvoke. The sync runs on the calling
        /// thread while a background task watches the time. The method returns only after both have
        /// finished and the launcher has been released.
        /// </summary>
        private void startSync(EngineCaller caller, string[] databaseNames,  int[] syncModes)
        {
            
            // Registering before the sync starts lets SendEvent receive every state, including
            // STATE_END.
            mSyncLauncher.registerObserver("BackgroundAgent", this);
            

            Task t = Task.Factory.StartNew(() =>
            {

                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "start task");
                // If the launcher no longer reports processing after this pause, the loop below is
                // skipped and the watchdog ends at once.
                Thread.Sleep(3000);
                // Stays 0 for any other caller, which ends the loop immediately.
                long timeout = 0;

                switch (caller)
                {
                    case EngineCaller.PERIODIC_TASK: timeout = ConfigurationParameter.PeriodicTaskTimeout(); break;
                    case EngineCaller.RESOURCE_TASK: timeout = ConfigurationParameter.IntensiveTaskTimeout(); break;
                    case EngineCaller.INCOMING_REQUEST: timeout = ConfigurationParameter.IncomingMessageTimeout(); break;
                }

                // The elapsed time is taken from the stopwatch passed to OnInvoke, not from this
                // task's start. Polling is every 1 s for periodic tasks and 5 s otherwise, so a
                // stop can come up to one interval after the timeout.
                while (mSyncLauncher.IsProcessing() && stopWatch.Elapsed < TimeSpan.FromMilliseconds(timeout))
                {
                    switch (caller)
                    {
                        case EngineCaller.PERIODIC_TASK: Thread.Sleep(1000); break;
                        case EngineCaller.RESOURCE_TASK: Thread.Sleep(5000); break;
                        case EngineCaller.INCOMING_REQUEST: Thread.Sleep(5000); break;
                    }
                    
                }

                // Still processing after the loop means the timeout was reached, so the sync is
                // stopped.
                if (mSyncLauncher.IsProcessing())
                {
                    
                    mSyncLauncher.StopSync(true, true);
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "sync canceled");
                }
				else LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "task sync yet finished");

            });

            try
            {
                stopIfNoChange = (caller != EngineCaller.INCOMING_REQUEST);
                // Engine states reach SendEvent through the observer registered above while this
                // call runs.
                mSyncLauncher.startSync(databaseNames, syncModes, stopIfNoChange);
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "sync ended");
                // Waits for the watchdog, so the launcher is not destroyed while the watchdog may
                // still call IsProcessing or StopSync.
                t.Wait();
                mSyncLauncher.Destroy(); 
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "Destroyed");
            }
            catch (Exception e)
            {
                // Exceptions from the sync, from the Wait or from Destroy are only logged, never
                // rethrown to the scheduler.
                LoggingHelper.LogMessageWithContext("OnInvoke: exception " + e.Message, ZONE_TYPE.ZONE_ERROR);
            }
            finally
            {
                // Runs after both success and failure, so the observer is removed and the launcher
                // released even after an exception.
                mSyncLauncher.unregisterObserver("BackgroundAgent");
                mSyncLauncher.Dispose();
                mSyncLauncher = null;
            }

        }

        /// <summary>
        /// On the emulator, returns the manufacturer and device name joined by a hyphen. On a
        /// device, reads the DeviceUniqueId extended property as bytes and Base64-encodes them, and
        /// returns an empty string if the property cannot be read.
        /// </summary>
        private string getDeviceUniqueId()
        {
            string result = "";
            if (Microsoft.Devices.Environment.DeviceType == DeviceType.Emulator)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(DeviceStatus.DeviceManufacturer);
                sb.Append("-");
                sb.Append(DeviceStatus.DeviceName);
                result = sb.ToString();
            }
            else
            {
                Object backingValue;
                byte[] returnValue = null;
                if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out backingValue))
                {
                    returnValue = (byte[])backingValue;
                    result = Convert.ToBase64String(returnValue);
                }
            }
            return result;
        }

        /// <summary>
        /// _simSwapStatusReceived is set by ImsiChangedEventHandler and polled by isSimDetected;
        /// _isSimSwap becomes true when the stored IMSI differs from the current one.
        /// </summary>
        bool _simSwapStatusReceived = false;
        bool _isSimSwap = false;

        // Cellular members
        NativeCellular.Cellcore myNative = null;
        /// <summary>
        /// Subscribes all three handlers before calling Initialize, so events raised during
        /// initialization reach them. If the factory returns null, no events arrive: mImei stays
        /// null and _simSwapStatusReceived stays false, so OnInvoke gives up after its 2 s wait.
        /// </summary>
        private void cellularInitialization()
        {
            if (myNative == null)
            {
                myNative = NativeCellular.Cellcore.Factory();
            }
            if (myNative != null)
            {
                myNative.ConfigurationChanged += (s, ea) => ConfigurationChangedEventHandler();
                myNative.ImsiChanged += (s, ea) => ImsiChangedEventHandler();
                // InfoCompleted is routed to the IMEI handler.
                myNative.InfoCompleted += (s, ea) => ImeiChangedEventHandler();
                myNative.Initialize();
            }
        }

        private void ConfigurationChangedEventHandler()
        {
            String MCCMNC = myNative.GetConfigurationAsString();
        }


        /// <summary>
        /// Removes the MCC and MNC prefix from the IMSI and compares what is left with the IMSI
        /// stored in preferences. For example, mcc "001", mnc "01" and imsi "00101123456789" leave
        /// "123456789". If either code is missing, the first 5 characters are removed instead.
        /// </summary>
        private void ImsiChangedEventHandler()
        {
            String oldIMSI = SyncLauncher.GetPreference(PreferenceManagerKeys.ConfigIMSI, "");
            String IMSIWithoutPrefix = "";

            String mcc = myNative.GetMCC();
            String mnc = myNative.GetMNC();
            String imsi = myNative.GetIMSI();

            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "ImsiVaue : mcc=" + mcc + " mnc=" + mnc + " imsi=" + imsi);

            if (mcc != null && mcc.Length > 0 && mnc != null && mnc.Length > 0)
            {
                String prefix = mcc + mnc;
                int prefixLength = mcc.Length + mnc.Length;
                // Null when the IMSI is missing or is no longer than the prefix, which rules out a
                // swap.
                IMSIWithoutPrefix = imsi != null && imsi.Length > prefixLength ? imsi.Substring(prefixLength) : null;
            }
            else
            {
                IMSIWithoutPrefix = imsi != null && imsi.Length > 5 ? imsi.Substring(5) : null;
            }

            // A swap is flagged only when both values are non-empty and differ. A missing stored
            // IMSI never counts as a swap.
            if (IMSIWithoutPrefix != null && IMSIWithoutPrefix.Length > 0
                && oldIMSI != null && oldIMSI.Length > 0)
            {
                if (IMSIWithoutPrefix.Equals(oldIMSI) == false)
                {
                    _isSimSwap = true;
                }
            }

            // Set whether or not a swap was found; this flag is what isSimDetected waits for.
            _simSwapStatusReceived = true;
        }

        /// <summary>
        /// An IMEI always wins and replaces any earlier value. The MEID is used only when no IMEI
        /// is known yet, so a device that first reports only a MEID keeps it until an IMEI arrives.
        /// </summary>
        private void ImeiChangedEventHandler()
        {
            String imei = myNative.GetIMEI();
            String meid = myNative.GetMEID();

            if (imei != null && imei.Length > 0)
            {
                mImei = imei;
            }
            else if (meid != null && meid.Length > 0)
            {
                if (mImei == null || mImei.Length == 0)
                {
                    mImei = meid;
                }
            }
        }
        private String mImei = null;

        /// <summary>
        /// Set by each OnInvoke and read by the watchdog in startSync for the timeout.
        /// </summary>
        private Stopwatch stopWatch;
        private int count = 0;


        /// <summary>
        /// Entry point for each scheduled run. It goes on only if the IMSI handler reported within
        /// about 2 s with no swap and the ConfigUpgradeFlag preference is false. It then builds a
        /// device id and branches on the task type, running the sync synchronously.
        /// </summary>
        public void OnInvoke(ScheduledTask task, Stopwatch stopWatch)
        {
            this.stopWatch = stopWatch;

            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "RUNNING AS " + task.GetType().ToString());

            if (isSimDetected() && ! _isSimSwap)
            {
                // The ConfigUpgradeFlag preference is read into sim_swap and defaults to true when
                // absent, so no sync runs until it has been stored as false.
                bool sim_swap = Convert.ToBoolean(SyncLauncher.GetPreference(PreferenceManagerKeys.ConfigUpgradeFlag, true.ToString()));
                if (sim_swap == true)
                {
                    return;
                }

                string deviceManufacturer = DeviceStatus.DeviceManufacturer;
                string deviceName = DeviceStatus.DeviceName;

                // Retrieve OS info
                OperatingSystem systemInfo = System.Environment.OSVersion;

                String osMajorVersion = Convert.ToString(systemInfo.Version.Major);
                String osMinorVersion = Convert.ToString(systemInfo.Version.Minor);

                string deviceUniqueId = "";
                // An IMEI-based id is preferred. Otherwise the code waits up to 2 s, checking
                // every 200 ms, for the IMEI callback, and then falls back to the extended
                // property id.
                if (mImei != null && mImei.Length > 0)
                {
                    deviceUniqueId = ConfigurationParameter.GetImeiPrefix() + mImei;
                }

                if (deviceUniqueId.Length == 0)
                {
                    Stopwatch maxStopWatch = new Stopwatch();
                    maxStopWatch.Start();
                    while (deviceUniqueId.Length == 0 && maxStopWatch.Elapsed < TimeSpan.FromSeconds(2))
                    {
                        Thread.Sleep(200);
                        if (mImei != null && mImei.Length > 0)
                        {
                            deviceUniqueId = ConfigurationParameter.GetImeiPrefix() + mImei;
                        }
                    }
                }


                if (deviceUniqueId.Length == 0)
                {
                    // If the property cannot be read either, the id is just the prefix.
                    deviceUniqueId = ConfigurationParameter.GetDevIdPrefix() + getDeviceUniqueId();
                }


                if (task is PeriodicTask || task is ResourceIntensiveTask)
                {
                    // The agent type addressed by this invoke is a periodic task
                    // or an intensive task; its execution is the same for both.
                    mSyncLauncher = new SyncLauncher((task is PeriodicTask) ? EngineCaller.PERIODIC_TASK : EngineCaller.RESOURCE_TASK, deviceManufacturer, deviceName, deviceUniqueId, osMajorVersion, osMinorVersion, null);
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "PeriodicTask after new synclauncher");

                    // The sync runs only when the launcher initialized and the saved backup mode
                    // is not manual. A missing mode defaults to manual, so no sync happens until a
                    // mode is stored.
                    if (mSyncLauncher.isInitialized())
                    {
                        int backupMode = Convert.ToInt32(SyncLauncher.GetPreference(PreferenceManagerKeys.ConfigSyncMode, Convert.ToInt32(PreferenceManagerBackupModes.BackupModeManual).ToString()));
                        if (backupMode != Convert.ToInt32(PreferenceManagerBackupModes.BackupModeManual))
                        {
                            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "PeriodicTask startSync");
                            // The two arrays are parallel: index i of each describes the same
                            // configured database, which is synced with its own mode.
                            ConfigurationDatabase[] configDatabases = ConfigurationParameter.GetDatabasesConf();
                            string[] databaseName = new string[configDatabases.Length];
                            int[] syncMode = new int[configDatabases.Length];
                            int i = 0;
                            foreach (ConfigurationDatabase cd in configDatabases)
                            {
                                databaseName[i] = cd.GetDatabaseName();
                                syncMode[i] = cd.GetDatabaseSyncMode();
                                i++;
                            }

                            startSync((task is PeriodicTask) ? EngineCaller.PERIODIC_TASK : EngineCaller.RESOURCE_TASK, 
                                         databaseName, syncMode);
                        }
                    }

                }
                else if (task is IncomingMobileNetworkMessageTask)
                {
                    // The agent type addressed by this invoke is an incoming Data request
                    IncomingMobileNetworkMessageTask request = (IncomingMobileNetworkMessageTask)task;

                    SanParser sanParser = new SanParser();
                    // Parses the message digest, header and body. A non-zero Error drops the
                    // request without any notification.
                    sanParser.parse(request.Digest, request.Header, request.Body);

                    if (sanParser.Error == 0)
                    {
                        String[] databaseNames = sanParser.getDatabasesNames();
                        int[] syncModes = sanParser.getSyncModes();

                        // Converts syncModes for Background Agent context
                        for (int i = 0; i < syncModes.Length; i++)
                        {
                            // The server-initiated modes 206 to 210 map to the client modes 200
                            // and 202 to 205. Anything else, including 201, becomes UNDEFINED (0).
                            // For example, [206, 210] becomes [200, 205].
                            switch (syncModes[i])
                            {
                                case SyncMode.TWO_WAY_SYNC_BY_SERVER:
                                    syncModes[i] = SyncMode.CLIENT_2WAY_SYNC;
                                    break;
                                case SyncMode.CLIENT_1WAY_SYNC_BY_SERVER:
                                    syncModes[i] = SyncMode.CLIENT_1WAY_SYNC;
                                    break;
                                case SyncMode.SERVER_1WAY_SYNC_BY_SERVER:
                                    syncModes[i] = SyncMode.SERVER_1WAY_SYNC;
                                    break;
                                case SyncMode.CLIENT_REFRESH_SYNC_BY_SERVER:
                                    syncModes[i] = SyncMode.CLIENT_REFRESH_SYNC;
                                    break;
                                case SyncMode.SERVER_REFRESH_SYNC_BY_SERVER:
                                    syncModes[i] = SyncMode.SERVER_REFRESH_SYNC;
                                    break;
                                default:
                                    syncModes[i] = SyncMode.UNDEFINED;
                                    break;
                            }
                        }



                        mSyncLauncher = new SyncLauncher(EngineCaller.INCOMING_REQUEST, deviceManufacturer, deviceName, deviceUniqueId, osMajorVersion, osMinorVersion, null);
                        // If initialization fails, the start flag is set to 1, the source flag to
                        // 2 and notification 1 is shown, and no sync is attempted.
                        if (!mSyncLauncher.isInitialized())
                        {
                            FlagStateManager.updateStartSyncBackgroundAgent(1);
                            FlagStateManager.updateSyncBackgroundAgentSource(2);
                            mBackgroundAgentResources.UpdateNotification(1);
                            return;
                        }


                        // For incoming requests stopIfNoChange becomes false, and the watchdog
                        // uses the incoming message timeout.
                        startSync(EngineCaller.INCOMING_REQUEST, databaseNames, syncModes);
                    }


                }
            }
        }

        /// <summary>
        /// Polls every 200 ms for up to 2 s until the IMSI handler has run. It returns false on
        /// timeout, which makes OnInvoke skip the sync, and true as soon as the handler has run
        /// once for this instance.
        /// </summary>
        private bool isSimDetected()
        {


            Stopwatch maxStopWatch = new Stopwatch();
            maxStopWatch.Start();
            while (!_simSwapStatusReceived && maxStopWatch.Elapsed < TimeSpan.FromSeconds(2))
            {
                Thread.Sleep(200);
            }
            if (!_simSwapStatusReceived)
            {
                return false;
            }

            return true;
        }



        /// <summary>
        /// Changes only the auto-without-roaming mode: it is marked for reset and switched to
        /// manual. Any other mode, or a missing one, which defaults to manual, is left as it is.
        /// </summary>
        private void deactivateAutosync()
        {
            int backupMode = Convert.ToInt32(
                    SyncLauncher.GetPreference(PreferenceManagerKeys.ConfigSyncMode, Convert.ToInt32(PreferenceManagerBackupModes.BackupModeManual).ToString()));
            if (backupMode == Convert.ToInt32(PreferenceManagerBackupModes.BackupModeAutoWithoutRoaming))
            {
                // set preference marktoresetmode
                SyncLauncher.SetPreference(PreferenceManagerKeys.MarkedToResetMode, true.ToString());
                // set preference to manual
                SyncLauncher.SetPreference(PreferenceManagerKeys.ConfigSyncMode, Convert.ToInt32(PreferenceManagerBackupModes.BackupModeManual).ToString());
            }
        }

        public void StartPeriodicAgent(bool a_Intensive)
        {

        }
    }
}
