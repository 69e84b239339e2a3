/*
 * Drives RCS service activation as a timer-driven state machine on the UI dispatcher.
 * StartServiceActivationHandler asks whether activation is still needed; if it is, it posts
 * DoAsyncStartServiceActivation, which arms a DispatcherTimer with the current state's timeout.
 * Each tick runs DoHandleServiceActivation, which stops the timer, performs one state step by
 * opening or closing the application-mode IPC with the native services, and then calls
 * StartServiceActivationHandler again to rearm. After the first round the cycle runs DoingClosure,
 * WaitingForActivationQuery, CheckingActivationQuery and back again. It ends when the need check
 * fails, for example once the attempt counter passes maxActivationAttempts.
 */
using RcseObaEnginePRT;
using RcseObaEngineWrapper.Utils;
using System;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Windows.ApplicationModel;
using Windows.Storage;

namespace RcseObaEngineWrapper.Utils
{
    public sealed class RcseServiceActivationHandler : IDisposable
    {
        
        public enum ServiceActivationHandlingState
        {
            None = 0,
            FirstRound,
            DoingClosure,
            WaitingForActivationQuery,
            CheckingActivationQuery,
        }

        internal static readonly string RcseHubOfficialGuid = "00000000-0000-0000-0000-000000000000";

        /// <summary>
        /// '#'-separated name/value pairs in the same style as the config file;
        /// GetDefaultSettingsStr fills {0} with 1 or 0 from the roaming check.
        /// </summary>
        const string DEFAULT_SETTING_DATA_STRING_FMT = "ServiceAvailability#1#AutoMaticallyAccept#0#UseWhileRoaming#{0}#CompressLargeImages#0#FileSizeWarning#500000#FileSizeError#1000000#MaxChatMessageSize#1000#UseGoodQualityVideo#0#";

        /// <summary>
        /// IsServiceActivationNeeded accepts counter values up to and including this one, and the
        /// counter grows by one per CheckingActivationQuery step.
        /// </summary>
        internal const int maxActivationAttempts = 15;
        internal IRcseServicesInterface rcsNativeServices;
        internal IRcseEngineNativeObserver ipcObserver;

        /// <summary>
        /// Created once, on the first arm, with HandleServiceActivation as its Tick handler.
        /// </summary>
        internal System.Windows.Threading.DispatcherTimer serviceActivationHandlerTimer;
        internal ServiceActivationHandlingState serviceActivationState;

        internal int activationAttemptCounter;
        internal IRcseServiceActivationInfoProvider infoProvider;

        /// <summary>
        /// Set by Dispose and checked by callbacks already posted to the dispatcher, so they don't
        /// rearm the timer.
        /// </summary>
        internal bool isDisposed = false;
        /// <summary>
        /// Starts in FirstRound but arms nothing; StartServiceActivationHandler must be called to
        /// begin.
        /// </summary>
        internal RcseServiceActivationHandler(IRcseServicesInterface nativeService, IRcseEngineNativeObserver observer)
        {
            rcsNativeServices = nativeService;
            ipcObserver = observer;
            infoProvider = new RcseServiceActivationInfoProvider();
            
            SetServiceActivationState(ServiceActivationHandlingState.FirstRound);

        }

        public void Dispose()
        {
            RcseDebugger.Log();
            
            isDisposed = true;
            StopServiceActivationHandler();
        }

        private void SetServiceActivationState(ServiceActivationHandlingState newState)
        {
            RcseDebugger.Log("Old state:" + serviceActivationState + ", new state:" + newState);
            
            serviceActivationState = newState;
        }

        /// <summary>
        /// Returns true when IsServiceActivationNeeded reports false, and in that case resets the
        /// state to None and clears the IPC observer. When activation is needed it returns false
        /// and only posts the timer setup to the dispatcher, so the timer is armed later, not
        /// during this call. The need check itself can delete the foreground file and record an
        /// activation start.
        /// </summary>
        public bool StartServiceActivationHandler()
        {
            RcseDebugger.Log();
            bool isActivationNeeded = !IsServiceActivationNeeded();
            if(isActivationNeeded == true)
            {
                SetServiceActivationState(ServiceActivationHandlingState.None);
                StopAppModeIpc();
            }
            else
            {
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        DoAsyncStartServiceActivation();
                    }
                    catch (Exception)
                    {
                        RcseDebugger.Log("Failed to do async start of service activation!!");
                    }
                });
            }

            return isActivationNeeded;
        }

        private void DoAsyncStartServiceActivation()
        {
            if( !isDisposed )
            {
                RcseDebugger.Log("Async handling of service activation start");

                try
                {
                    if (serviceActivationHandlerTimer == null)
                    {
                        serviceActivationHandlerTimer = new System.Windows.Threading.DispatcherTimer();
                        serviceActivationHandlerTimer.Tick += new EventHandler(HandleServiceActivation);
                    }

                    // Stopping before setting Interval makes the countdown start afresh from now
                    // with the new state's timeout.
                    serviceActivationHandlerTimer.Stop();
                    TimeSpan timeout = GetActivationHandlerTimeoutForCurrentState();
                    RcseDebugger.Log("Set timeout:" + timeout.ToString());

                    serviceActivationHandlerTimer.Interval = timeout;
                    serviceActivationHandlerTimer.Start();
                }
                catch (Exception ex)
                {
                    // If the timer can't be set up, handling stops here: the state becomes None
                    // and the IPC observer is cleared.
                    RcseDebugger.Log("Failed to start service activation timer, ex:" + ex.ToString());
                    SetServiceActivationState(ServiceActivationHandlingState.None);
                    StopAppModeIpc();
                }
            }
        }

        /// <summary>
        /// Jumps straight to waiting for the activation query but keeps the attempt counter, so the
        /// next timeout follows that counter (5 minutes on the first attempt with normal timers).
        /// </summary>
        public void HandleActivationToast()
        {
            RcseDebugger.Log();
            // Stop ongoing analysis or try again hit timers etc...
            StopAppModeIpc();
            SetServiceActivationState(ServiceActivationHandlingState.WaitingForActivationQuery);
            StartServiceActivationHandler();
        }

        /// <summary>
        /// Returns the delay before the next tick for the current state; None and unknown states
        /// get 3 hours. With normal timers, FirstRound waits 15 minutes, DoingClosure 500 ms and
        /// CheckingActivationQuery 4 seconds. Test timers use 10 seconds, 500 ms and 20 seconds
        /// instead.
        /// </summary>
        internal TimeSpan GetActivationHandlerTimeoutForCurrentState()
        {
            TimeSpan nextTimeout = TimeSpan.FromHours(3);
            bool isTestTimersEnabled = infoProvider.IsRCSeActivationTestTimersEnabled();
            switch (serviceActivationState)
            {
                case ServiceActivationHandlingState.FirstRound:
                    nextTimeout = isTestTimersEnabled ? TimeSpan.FromSeconds(10) : TimeSpan.FromMinutes(15);
                    break;
                case ServiceActivationHandlingState.DoingClosure:
                    nextTimeout = TimeSpan.FromMilliseconds(500);
                    break;
                case ServiceActivationHandlingState.WaitingForActivationQuery:
                    if (isTestTimersEnabled == true)
                    {
                        nextTimeout = (activationAttemptCounter == 0) ? TimeSpan.FromSeconds(20) : TimeSpan.FromSeconds(60);
                    }
                    else
                    {
                        if (activationAttemptCounter == 0)
                        {
                            nextTimeout = TimeSpan.FromMinutes(5);
                        }
                        else if (activationAttemptCounter == 1)
                        {
                            // From the second attempt onward, the delay goes through
                            // GetNextAllowedActivationSlot. That method moves a target falling
                            // between 00:00 and 08:00 to a time between 08:15 and 08:44 on that
                            // day. For example, at 23:30 a 1-hour proposal lands at 00:30, so the
                            // wait becomes between 8 h 45 min and 9 h 14 min.
                            nextTimeout = infoProvider.GetNextAllowedActivationSlot(TimeSpan.FromHours(1));
                        }
                        else
                        {
                            nextTimeout = infoProvider.GetNextAllowedActivationSlot(TimeSpan.FromHours(3));
                        }
                    }
                    RcseDebugger.Log("Try activation after:" + nextTimeout);
                    break;
                case ServiceActivationHandlingState.CheckingActivationQuery:
                    nextTimeout = isTestTimersEnabled ? TimeSpan.FromSeconds(20) : TimeSpan.FromSeconds(4);
                    break;
                default:
                    RcseDebugger.Log("Unknown state!!");
                    break;
            }
            return nextTimeout;
        }

        /// <summary>
        /// Returns false straight away when activation is disabled. Otherwise it reloads the config
        /// to get the current IMSI, so each call rereads the config file. It also has side effects:
        /// it can delete the foreground file, and it records that activation started for this IMSI.
        /// </summary>
        private bool IsServiceActivationNeeded()
        {
            bool activationNeeded = false;
            if (infoProvider.IsRCSeActivationDisabled() == false)
            {
                bool isRCSeAppInstalled = infoProvider.IsAppInstalled(new Guid(RcseHubOfficialGuid));
                infoProvider.UpdateSettings();

                String imsi = infoProvider.CurrentIMSI();
                RcseDebugger.Log(string.Format("Current IMSI:{0}, attempt counter:{1}", imsi, activationAttemptCounter));
                
                bool activationAttemptStarted = RcseStoreUtils.HasStartedActivationForIMSI(imsi);
                bool foregroundFileFound = RcseAppForegroundFileHandler.ForegroundFileExists();
                
                if (!String.IsNullOrEmpty(imsi) && !activationAttemptStarted)
                {
                    if (foregroundFileFound == true)
                    {
                        // The device was taken out from it's native network and try to activate RCSe on another network (e.g. at service center etc.)
                        // In this case we try the 1st activate flow
                        RcseDebugger.Log("Remove foreground file as haven't done activation yet for this IMSI");
                        RcseAppForegroundFileHandler.RemoveForegroundFile();
                        foregroundFileFound = false;
                    }
                }

                bool isAlreadyHandled = RcseStoreUtils.HasHandledActivationForIMSI(imsi);
                
                // All four conditions must hold. For example, with the hub app installed, no
                // foreground file and nothing handled for this IMSI, a counter of 15 still passes
                // but 16 stops activation.
                activationNeeded = isAlreadyHandled == false && 
                                    isRCSeAppInstalled != false && 
                                    foregroundFileFound == false && 
                                    activationAttemptCounter <= maxActivationAttempts;

                if(activationNeeded == true && activationAttemptStarted == false)
                {
                    RcseDebugger.Log("Remember that activation has been started for this IMSI");
                    RcseStoreUtils.SetActivationStartedForIMSI(imsi);
                }
            }
            return activationNeeded;
        }

        /// <summary>
        /// Returns true only when native services exist and settings data is present or could be
        /// written. On success it registers the observer and sends two ITC messages. The first is
        /// the hub-opened message, carrying the hub GUID, the UI's two-letter language and
        /// 'rcseoba_' plus the assembly version; the second is the service-ready query.
        /// </summary>
        internal bool StartAppModeIpc()
        {
            RcseDebugger.Log();
            bool success = false;
            if (rcsNativeServices != null)
            {
                String settingData = RcseSharedFilesHandler.LoadSettings();                
                bool isSettingDataAvailable = !String.IsNullOrEmpty(settingData);

                // An empty or missing settings file is replaced by defaults. If that write fails,
                // the whole call returns false without registering anything.
                if (!isSettingDataAvailable)
                {
                    String settingDataStr = GetDefaultSettingsStr();
                    isSettingDataAvailable = RcseSharedFilesHandler.SaveSettings(settingDataStr);
                }

                if (isSettingDataAvailable == true)
                {
                    // On first start, operator config files are copied into the shared directory,
                    // overwriting existing ones, before the native side is told the hub opened.
                    if(RcseUpdateHandler.IsFirstStart() == true)
                    {
                        RcseDebugger.Log("Copy config files");
                        int filesCopied = RcseUpdateHandler.SetupOperatorSpecifigConfig( 
                                        RcseUpdateHandler.ConfigInstallDir,
                                        RcseUpdateHandler.AppAndServiceSharedDir,
                                        RcseUpdateHandler.AutoConfigFilePattern,
                                        true /*overwrite old */ );

                        RcseDebugger.Log("Copied:" + filesCopied);
                    }

                    CultureInfo currentCulture = CultureInfo.CurrentCulture;
                    rcsNativeServices.SetApplicationModeObserver(ipcObserver);

                    Assembly currAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                    AssemblyName assemblyName = currAssembly.GetName();
                    String appDesc = String.Format("rcseoba_{0}", assemblyName.Version.ToString());

                    String itcDataHubOpened = RcseEngineUtil.itcEncodeHubOpened(RcseHubOfficialGuid, currentCulture.TwoLetterISOLanguageName, appDesc);
                    RcseEngineUtil.DoSendItc(rcsNativeServices, itcDataHubOpened, true);

                    String itcDataHubReady = RcseEngineUtil.itcEncodeQueryServiceReady();
                    RcseEngineUtil.DoSendItc(rcsNativeServices, itcDataHubReady, true);
                    success = true;
                }
            }
            return success;
        }

        internal String GetDefaultSettingsStr()
        {
            if (infoProvider.IsRCSeActivationAllowedWhileRoaming())
            {
                return String.Format(DEFAULT_SETTING_DATA_STRING_FMT, 1);
            }
            else
            {
                return String.Format(DEFAULT_SETTING_DATA_STRING_FMT, 0);
            }
        }

    
        /// <summary>
        /// Closes the IPC session by clearing the observer on the native services.
        /// </summary>
        internal void StopAppModeIpc()
        {
            RcseDebugger.Log();
            if (rcsNativeServices != null)
            {
                rcsNativeServices.SetApplicationModeObserver(null);
            }
        }

        /// <summary>
        /// Tick handler. If the state step throws, the IPC observer is cleared and
        /// StartServiceActivationHandler is called so the timer is rearmed with the current state's
        /// timeout. An exception during that recovery is only logged.
        /// </summary>
        internal void HandleServiceActivation(object sender, EventArgs e)
        {
            RcseDebugger.Log();
            bool success = false;
            try
            {
                DoHandleServiceActivation();                
                success = true;
                GC.Collect();
            }
            catch (Exception)
            {
                RcseDebugger.Log("Failed to handle service activation via timer!!");

            }
            if (!success)
            {
                try
                {
                    StopAppModeIpc();
                    StartServiceActivationHandler();
                    GC.Collect();
                }
                catch (Exception)
                {
                    RcseDebugger.Log("Failed to stop app mode ipc in failure handling");

                }
            }
        }

        /// <summary>
        /// Stopping the timer first keeps it from ticking again while this step runs; only the
        /// rearm at the end restarts it.
        /// </summary>
        internal void DoHandleServiceActivation()
        {
            RcseDebugger.Log("Curr state:" + serviceActivationState);

            if (serviceActivationHandlerTimer != null)
            {
                serviceActivationHandlerTimer.Stop();                
            }

            // The need check runs again here, so a tick can find that activation is no longer
            // needed and skip the step.
            if ( IsServiceActivationNeeded() && rcsNativeServices != null && !isDisposed)
            {
                switch (serviceActivationState)
                {
                    case ServiceActivationHandlingState.FirstRound:
                        // In FirstRound both outcomes move on to DoingClosure, so a failed first
                        // start isn't retried in that state.
                        if (StartAppModeIpc())
                        {
                            SetServiceActivationState(ServiceActivationHandlingState.DoingClosure);
                        }
                        else
                        {
                            RcseDebugger.Log("Couldn't set initial settings at first round, try again later");
                            SetServiceActivationState(ServiceActivationHandlingState.DoingClosure);
                        }
                        break;
                    case ServiceActivationHandlingState.DoingClosure:
                        StopAppModeIpc();
                        SetServiceActivationState(ServiceActivationHandlingState.WaitingForActivationQuery);
                        break;
                    case ServiceActivationHandlingState.WaitingForActivationQuery:
                        // On failure both the state and the counter stay unchanged, so the retry
                        // uses the same delay.
                        if (StartAppModeIpc())
                        {
                            SetServiceActivationState(ServiceActivationHandlingState.CheckingActivationQuery);
                        }
                        else
                        {
                            RcseDebugger.Log("Couldn't set initial settings at waiting round, try again later");
                        }
                        break;
                    case ServiceActivationHandlingState.CheckingActivationQuery:
                        // Each completed check counts as one attempt before the closure round
                        // starts again.
                        activationAttemptCounter++;
                        SetServiceActivationState(ServiceActivationHandlingState.DoingClosure);
                        break;
                    default:
                        RcseDebugger.Log("Unknown state!!");
                        break;
                }

            }

            // True here means no further activation is needed, for instance after attempts run
            // out. The current IMSI is then marked handled, so later need checks for it stay
            // false.
            bool succeded = StartServiceActivationHandler();
            if(succeded)
            {
                RcseStoreUtils.SetActivationHandledForIMSI(infoProvider.CurrentIMSI(), true);
            }
        }

        /// <summary>
        /// Only stops the timer; the state and the IPC observer are left as they are.
        /// </summary>
        public void StopServiceActivationHandler()
        {
            RcseDebugger.Log();
            if (serviceActivationHandlerTimer != null)
            {
                serviceActivationHandlerTimer.Stop();
            }
            
        }
    }
}
