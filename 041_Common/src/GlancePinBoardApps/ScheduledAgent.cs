/*
 * This background agent registers provider display names in the registry and watches the provider
 * and standby-screen registry keys. It renders three lines of lock-screen text into a bitmap that
 * it pushes to the standby screen. The boot, restart-after-update and restart-after-termination
 * entry points, called directly or through the ObaFwk wrappers, all lead into OnRunTask. OnRunTask
 * starts the provider observer and makes the first provider check itself. While the configured
 * provider value is in range, RunService attaches one handler to a second observer on the standby
 * key, and each change there either drops the StandbyScreen handle or redraws through
 * UpdateLockscreenInfo on the dispatcher. The static mutex keeps the nulling of _sbif apart from
 * the dispatcher work that uses it, and the cached texts plus a timestamp skip redundant redraws.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Resources;
using System.Threading;
using System.Reflection;
using GlancePinBoardApps.Resources;
using NokiaStandbyScreen;
using LockscreenInfoUtils;
using GlancePinBoardRunTime;
using Windows.Foundation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.DeviceManufacturers;
using Common;

namespace GlancePinBoardApps
{
    /// <summary>
    /// Schedules background activity for the glance provider. This class overrides three
    /// ServiceAgent methods to implement runtime actions for each scenario (OnBoot,
    /// RestartAfterUnexpectedTermination and RestartAfterUpdate).
    /// </summary>
    public class ScheduledAgent : ServiceAgent, IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ScheduledAgent()
        {
        }

        // Handle to glance provider for this id, used to interact with the glance framework implementation.
        // Also handles the ID Generation for this Provider
        private GlanceRuntimeComponent _glanceProvider = new GlanceRuntimeComponent();

        //Handle to glance activity for this assembly, used to interact with the glance framework implementation,
        //This is created when the provider registry change is set && is active in provider
        private GlanceRuntimeComponent _glanceActivity ;

        // Standby registry handler attached to _glanceActivity by RunService
        private GlancePinBoardRunTime.RegistryChangedEventHandler _standbyHandler;

        private object _updateLock = new object();
        private object _minuteLock = new object();

        // Last state updated
        private string _currentTitle = "";
        private string _currentContent1 = "";
        private string _currentContent2 = "";
        /// <summary>
        /// Starts at construction time and is refreshed only after a Set*Graphic call succeeds.
        /// UpdateLockscreenInfo forces a redraw once this is APPGRAPHIC_DURATION seconds old, even
        /// if the texts are unchanged.
        /// </summary>
        private DateTime _updateTimestamp = DateTime.Now;

        //Handle on StandbyScreen
        private StandbyScreen _sbif;

        //Glance Provider Assembly GUID:
        private string _providerGUID;

        /// <summary>
        /// Makes Dispose(bool) run its body at most once, whether it is reached from Dispose() or
        /// from the finalizer.
        /// </summary>
        private bool disposed;

        //References to the registry for StandbyScreen
        private const string REGISTRY_STANDBY_SCREEN_SDK_KEY = @"Software\OEM\Nokia\lpmSDK\";
        /// <summary>
        /// Read by the standby handler in RunService; only the integer value 1 counts as active,
        /// and any other value drops the StandbyScreen handle.
        /// </summary>
        private const string REGISTRY_VALUE_STANDBY_SCREEN_ACTIVE = "StandbyScreenActive";
        /// <summary>
        /// Read once in OnRunTask and compared with StandbyScreenMode.Disabled cast to int. Reading
        /// it straight from the registry avoids needing a StandbyScreen instance at that point.
        /// </summary>
        private static string REGISTRY_VALUE_STANDBY_SCREEN_MODE = "StandbyMode";

        //References to the registry for Providers
        private const string REGISTRY_GLANCE_PROVIDER_KEY = @"Software\OEM\Nokia\GlanceProvider\";
        /// <summary>
        /// Holds an integer provider id. IsCurrentProvider accepts 0 through 9999, and the agent
        /// writes -1 here itself when the standby screen answers PermissionDenied.
        /// </summary>
        private const string REGISTRY_VALUE_OBAProvider = "OBAProvider";
        /// <summary>
        /// A GUID string that InitStandbyScreen trims and parses to build the StandbyScreen
        /// instance.
        /// </summary>
        private const string REGISTRY_VALUE_AppGUID = "AppGUID";

        //References to the registry for Apps
        private const string REGISTRY_GLANCE_APPS_KEY = @"Software\OEM\Nokia\GlanceApps\";
        /// <summary>
        /// GenerateIDs writes each provider's localized title under this value name in that
        /// provider's numbered subkey.
        /// </summary>
        private const string REGISTRY_VALUE_APPS = "Name";

        /// <summary>
        /// Minimum OS build accepted by IsGDR3 when the major version is 8.
        /// </summary>
        private const int _validAKVersion = 10491;

        //Defining our pic durations
        private const int APPGRAPHIC_DURATION = 172800;

        /// <summary>
        /// Static, so it is shared by every agent instance. It is held while _sbif is set to null
        /// and while the dispatcher delegate in UpdateLockscreenInfo uses _sbif, so the handle
        /// cannot vanish mid-update.
        /// </summary>
        private static Mutex mut = new Mutex();

        /// <summary>
        /// The handler is attached through the dispatcher so that Application.Current is accessed
        /// on the UI thread; the subscription therefore happens some time after the type is first
        /// used.
        /// </summary>
        static ScheduledAgent()
        {
            // Subscribe to the managed exception handler
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                Application.Current.UnhandledException += UnhandledException;
            });
        }

        /// <summary>
        /// Disposes both runtime components and suppresses finalization, so the finalizer does not
        /// repeat the work.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ScheduledAgent()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }

        /// <summary>
        /// When disposing is true, both GlanceRuntimeComponent handles are disposed and set to
        /// null. When called from the finalizer (false), managed objects are left alone and only
        /// the disposed flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Free any other managed objects here.
                    if (_glanceProvider != null)
                    {
                        _glanceProvider.Dispose();
                        _glanceProvider = null;
                    }

                    if (_glanceActivity != null)
                    {
                        _glanceActivity.Dispose();
                        _glanceActivity = null;
                    }
                }

                disposed = true;
            }
        }

        // Code to execute on Unhandled Exceptions
        private static void UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // The event is only used to break into an attached debugger. e.Handled is never set,
            // so the exception keeps its normal unhandled outcome.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        /// <summary>
        /// Return the current Version #
        /// </summary>
        /// <returns>Version</returns>
        public static string Version()
        {
            // Returns the executing assembly's version in its four-part string form.
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = assembly.GetName();
            return assemblyName.Version.ToString();
        }

        /// <summary>
        /// Return the Name for this Assembly
        /// </summary>
        public static string Name()
        {
            return "Glance PinBoards App Agent";
        }

        /// <summary>
        /// Return if show available, unnecessary for Glance Framework
        /// </summary>
        public static bool Shown()
        {
            return false;
        }

        /// <summary>
        /// Provider Registry changed
        /// </summary>
        private void ProviderRegistryChanged(Object o, Object p)
        {
            // This runs whenever the provider registry key changes. It makes sure a StandbyScreen
            // exists, then either starts the standby observer and RunService for a valid provider,
            // or tears down the activity and handle. Any exception is logged and swallowed, so the
            // observer keeps firing.
            try
            {
                InitStandbyScreen();
                WriteToLog("StandbyScreen initized : ");
                // GetStandByScreenMode reports Disabled when _sbif is still null, for example when
                // AppGUID is empty. In that case nothing happens until a later change brings a
                // GUID.
                if (!(GetStandByScreenMode() == StandbyScreenMode.Disabled))
                {
                    int currentProvider = _glanceProvider.GetRegistryValue(REGISTRY_GLANCE_PROVIDER_KEY, REGISTRY_VALUE_OBAProvider);
                    WriteToLog("Provider changed : " + currentProvider.ToString());
                    if (IsCurrentProvider(currentProvider))
                    {
                        // run activity component. If this is first time being run and registry changed event has fired make during
                        //initilization, the registry event won't catch it first time, so run a check here to return !EMPTY
                        //don't create !EMPTY because i use the code for the registry change handler to do the job, this
                        //will render it useless if i was to duplicate it, therefore its a simple null check now.

                        if (_glanceActivity == null)
                        {
                            _glanceActivity = new GlanceRuntimeComponent();
                            _glanceActivity.StartRegistryObserver(REGISTRY_STANDBY_SCREEN_SDK_KEY);
                        }

                        // RunService is called on every qualifying change. It removes and re-adds
                        // the same stored handler, so repeated provider events do not stack
                        // subscriptions.
                        RunService((ProviderID)currentProvider);
                    }
                    else
                    {
                        // _sbif is known to be non-null here, because a null handle would have
                        // made the mode Disabled and skipped this block.
                        if (_sbif.IsFeatureSupported(APIFeature.SystemGraphics))
                        {
                            _sbif.ClearSystemGraphic();
                        }

                        if (_glanceActivity != null)
                        {
                            // The observer is stopped before the reference is dropped. The next
                            // valid provider value then creates a fresh activity component and a
                            // fresh observer.
                            _glanceActivity.StopAndDestroyRegistryObserver();
                        }

                        _glanceActivity = null;	// release activity handler

                        // Taken so that any queued UpdateLockscreenInfo delegate finishes with
                        // _sbif before the handle is cleared.
                        mut.WaitOne();

                        _sbif = null;

                        mut.ReleaseMutex();

                        //Perform Garbage Collection to control Memory Usage
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        WriteToLog("Destroyed complete the Glance Activity thread, provider is -1");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged through ETW and swallowed, so a bad registry read or GUID
                // does not escape into the observer's callback.
                GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("ERROR");
                GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("GLANCE PIN BOARD APPS Service Agent, exception " + ex.ToString() + " Caught on ProviderRegistryChanged");
                GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("ERROR");
            }
        }

        /// <summary>
        /// Accepts provider ids from 0 to 9999. For example, -1 (written on PermissionDenied)
        /// returns false, and 0 returns true and later casts to ProviderID.LockInfo. A value like 5
        /// also returns true, but RunService only logs it as an invalid entry.
        /// </summary>
        private bool IsCurrentProvider(int provider)
        {
            if (provider < 0)
            {
                // Custom check.
                return false;
            }
            else if (provider > 9999)
            {
                // Custom check.
                return false;
            }
            else
            {
                return true;
            }
        }

        // Try to initialize the StandbyScreen interface
        private void InitStandbyScreen()
        {
            // The GUID is re-read on every call, but the StandbyScreen is built only when _sbif is
            // null. A non-empty string that is not a valid GUID makes the Guid constructor throw,
            // and the callers' catch blocks handle that.
            _providerGUID = _glanceProvider.GetRegistryString(REGISTRY_GLANCE_PROVIDER_KEY, REGISTRY_VALUE_AppGUID);
            _providerGUID = _providerGUID.Trim();
            if (!string.IsNullOrEmpty(_providerGUID))
            {
                if (_sbif == null)
                {
                    _sbif = new StandbyScreen(new Guid(_providerGUID), "<standby-screen-key>");
                }
                WriteToLog("StandbyScreen initilized : ");
            }
        }

        // Try to determine the activity status of the StandbyScreen.
        // If it isn't able to kick off the agent, try again the next time this method is called.
        private StandbyScreenMode GetStandByScreenMode()
        {
            WriteToLog("StandbyScreenSettings init : ");
            // With no handle the method answers Disabled, which lets callers treat a missing GUID
            // and a switched-off standby screen the same way.
            if (_sbif == null)
            {
                WriteToLog("StandbyScreen is not initilized : ");
                return StandbyScreenMode.Disabled;
            }
            StandbyScreenSettings StandbyScreenSettings;
            WriteToLog("StandbyScreenSettings initilized : ");
            // The settings are fetched fresh on each call, so a mode change made since the last
            // event is seen.
            _sbif.GetStandbyScreenSettings(out StandbyScreenSettings);
            return StandbyScreenSettings.Mode;
        }

        //Run once per scenario, on ages or after an Update, OnRestartAfterUnexpectedTermination
        // Dispatcher - run on a main thread,all others are fire off when the standby active settings is observed.
        private void OnRunTask()
        {
            // Dispatcher - run on a main thread
            WriteToLog("OnRunTask : Enter");

            try
            {
                //Exit if not greater than or equal
                if (!IsGDR3())
                {
                    // Returns before any registry keys, observers or handlers are set up, so on
                    // older builds the agent stays completely idle.
                    return;
                }

                // Names are written before the provider observer starts, so whatever reads the
                // apps key can find them as soon as a provider is chosen.
                GenerateIDs();

                // A failure here is only logged; the method continues and still tries to observe
                // the key.
                bool success = _glanceProvider.CreateKey(REGISTRY_GLANCE_PROVIDER_KEY);
                if (!success)
                {
                    GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("ERROR");
                    GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("GLANCE PIN BOARD APPS Service Agent, Unable Create the registry");
                    GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("ERROR");
                }

                int standbyMode = _glanceProvider.GetRegistryValue(REGISTRY_STANDBY_SCREEN_SDK_KEY, REGISTRY_VALUE_STANDBY_SCREEN_MODE);

                // this initializes the shell applications related provider settings.
                _glanceProvider.RegistryChanged += ProviderRegistryChanged;
                // The handler is attached before the observer starts, so no change event is lost
                // between the two calls.
                _glanceProvider.StartRegistryObserver(REGISTRY_GLANCE_PROVIDER_KEY);
                WriteToLog("Provider registry observer enabled : ");

                // When standby is disabled at boot, nothing else happens until the provider key
                // changes and ProviderRegistryChanged runs.
                if (standbyMode != (int)StandbyScreenMode.Disabled)
                {
                    // Standby is enabled HC -> look at the provider settings
                    int currentProvider = _glanceProvider.GetRegistryValue(REGISTRY_GLANCE_PROVIDER_KEY, REGISTRY_VALUE_OBAProvider);

                    if (IsCurrentProvider(currentProvider))
                    {
                        if (_glanceActivity == null)
                        {
                            _glanceActivity = new GlanceRuntimeComponent();
                            _glanceActivity.StartRegistryObserver(REGISTRY_STANDBY_SCREEN_SDK_KEY);
                        }
                        // Provider for this agent is active -> set the glance visual
                        RunService((ProviderID)currentProvider);
                    }
                    else
                    {
                        // An out-of-range provider at startup drops any StandbyScreen handle under
                        // the mutex, the same way ProviderRegistryChanged does.
                        mut.WaitOne();
                        _sbif = null;
                        mut.ReleaseMutex();
                        //Perform Garbage Collection to control Memory Usage
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        WriteToLog("Destroyed StandbyScreen interface, provider is -1");
                    }
                }
            }
            catch (Exception ex)
            {
                // The logger instance is checked before use because this catch may be reached
                // before logging is available.
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaError("ERROR");
                    CEtwLogging.Instance().ObaError("GLANCE PIN BOARD APPS Service Agent, exception " + ex.ToString() + " Caught on OnRunTask");
                    CEtwLogging.Instance().ObaError("ERROR");
                }
            }
            WriteToLog("OnRunTask : Exit");
        }

        // Generate ID specific code
        private void GenerateIDs()
        {
            WriteToLog("GenerateIDs : Enter");

            // Current implementation uses product id and application resource string to service glance framework
            foreach (ProviderID provider in Enum.GetValues(typeof(ProviderID)))
            {
                // Each subkey is the apps key plus the numeric enum value. LockInfo (0) gives the
                // apps key followed by "0".
                string key = REGISTRY_GLANCE_APPS_KEY + ((int)provider).ToString();
                bool success = _glanceProvider.CreateKey(key);
                // The resource name is built from the enum member name. LockInfo looks up
                // "NwwpApplicationTitleLockInfo".
                string resource = AppResources.ResourceManager.GetString(string.Format("NwwpApplicationTitle{0}", provider.ToString()));
                if (success)
                {
                    // Update/create the name of this activity
                    success = _glanceProvider.SetRegistryString(key, REGISTRY_VALUE_APPS, resource);
                    if (!success)
                    {
                        GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("ERROR");
                        GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("GLANCE PIN BOARD APPS Service Agent, Unable set the registry");
                        GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("ERROR");
                        continue;
                    }
                }
                else
                {
                    GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("ERROR");
                    GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("GLANCE PIN BOARD APPS Service Agent, Unable Create the registry");
                    GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("ERROR");
                    continue;
                }
            }

            WriteToLog("GenerateIDs : Exit");
        }

        // perform the service for this provider
        private void RunService(ProviderID aProvider)
        {

            // The handler is copied to a local so the same delegate instance can be both removed
            // and re-added below.
            GlancePinBoardRunTime.RegistryChangedEventHandler handler = _standbyHandler;

            WriteToLog("Service running: " + aProvider.ToString());

            switch (aProvider)
            {
                case ProviderID.LockInfo:
                    // Clearing the cache forces the next non-empty snapshot to count as changed. A
                    // snapshot whose three texts are all empty still equals this cache, so it is
                    // not cleared again until APPGRAPHIC_DURATION has passed.
                    _currentTitle = "";
                    _currentContent1 = "";
                    _currentContent2 = "";

                    if (handler != null)
                    {
                        // Removes the previously attached handler. If _glanceActivity was
                        // recreated since then, this removal does nothing and only the add below
                        // takes effect.
                        _glanceActivity.RegistryChanged -= handler;
                    }
                    // On the first call the lambda is created, stored in _standbyHandler and
                    // attached. Later calls reuse that same instance, so there is at most one
                    // subscription per activity component.
                    _glanceActivity.RegistryChanged += handler ??
                       (_standbyHandler = handler = (oo, ee) =>
                       {
                                // Evaluated on each standby-key change, so the handle's lifetime
                                // follows the active flag as it changes.
                                bool standbyActive = ((_glanceActivity.GetRegistryValue(REGISTRY_STANDBY_SCREEN_SDK_KEY, REGISTRY_VALUE_STANDBY_SCREEN_ACTIVE)) == 1);
                                if (!standbyActive)
                                {
                                    mut.WaitOne();
                                    _sbif = null;
                                    mut.ReleaseMutex();
                                    GC.Collect();
                                    GC.WaitForPendingFinalizers();
                                    WriteToLog("Destroyed StandbyScreen interface, Standby is not active");
                        }
                        else
                        {
                            // This recreates the handle after it was dropped while standby was
                            // inactive. It returns quietly when no GUID is configured.
                            InitStandbyScreen();
                            if (_sbif == null)
                            {
                                return;
                            }
                            StandbyScreenReturnCode rc = StandbyScreenReturnCode.OK;
                            uint maxWidth = 0, maxHeight = 0;
                            bool useSystemGraphic;

                            // If possible lets try to set up a system graphix
                            if (_sbif.IsFeatureSupported(APIFeature.SystemGraphics))
                            {
                                // A system graphic is preferred whenever the feature exists.
                                // Otherwise the app-graphic size limits are used, and
                                // useSystemGraphic tells UpdateLockscreenInfo which set and clear
                                // calls to make.
                                rc = _sbif.GetMaxSystemGraphicSize(out maxWidth, out maxHeight);
                                useSystemGraphic = true;
                            }
                            else
                            {
                                rc = _sbif.GetMaxAppGraphicSize(out maxWidth, out maxHeight);
                                useSystemGraphic = false;
                            }

                            if (rc == StandbyScreenReturnCode.OK)
                            {
                                // The drawing itself is queued on the dispatcher, so the code
                                // returned here is the value rc held when UpdateLockscreenInfo
                                // returned. The delegate deals with its own PermissionDenied
                                // result.
                                StandbyScreenReturnCode serviceResult = UpdateLockscreenInfo(useSystemGraphic, maxWidth, maxHeight);
                                WriteToLog("RunService => RETURN CODE from StandbyScreen: " + serviceResult.ToString());
                                if (serviceResult == StandbyScreenReturnCode.PermissionDenied)
                                {
                                    // Writing -1 makes IsCurrentProvider reject the value, so
                                    // later provider checks take the teardown branch.
                                    _glanceProvider.SetRegistryValue(REGISTRY_GLANCE_PROVIDER_KEY, REGISTRY_VALUE_OBAProvider, -1);
                                }
                            }
                        }
                    });

                    break;

                default:
                    WriteToLog("GLANCE PIN BOARD Invalid Provider entry");
                    break;
            }
        }


        // Update the Lockscreenadapter
        private StandbyScreenReturnCode UpdateLockscreenInfo(bool useSystemGraphic, uint maxWidth, uint maxHeight)
        {
            //Perform Garbage Collection to control Memory Usage
            GC.Collect();
            GC.WaitForPendingFinalizers();

            // The queued delegate assigns rc through the closure. The method can return before
            // that delegate has run.
            StandbyScreenReturnCode rc = StandbyScreenReturnCode.OK;
            // Lets see if we have an update for the Application graphics
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                // The mutex is held around all _sbif use. It is released after the catch, so a
                // caught exception still frees it.
                mut.WaitOne();
                try
                {
                    LockScreenSnapshot StandbyScreenState;

                    rc = _sbif.GetLockScreenSnapshot(out StandbyScreenState);

                    if (rc == StandbyScreenReturnCode.OK)
                    {
                        // Expects the snapshot to carry at least three detailed texts, used in
                        // order as title, first content line and second content line.
                        string title = StandbyScreenState.DetailedTexts[0];
                        string content1 = StandbyScreenState.DetailedTexts[1];
                        string content2 = StandbyScreenState.DetailedTexts[2];
                        // A redraw happens when any text differs from the cache or when the last
                        // successful update is at least 172800 elapsed seconds (48 hours) old.
                        if (!title.Equals(_currentTitle) || !content1.Equals(_currentContent1) || !content2.Equals(_currentContent2) ||
                            (DateTime.Now - _updateTimestamp).TotalSeconds >= APPGRAPHIC_DURATION)
                        {
                            if (String.IsNullOrWhiteSpace(title) && String.IsNullOrWhiteSpace(content1) && String.IsNullOrWhiteSpace(content2))
                            {
                                // When all three texts are blank, the graphic is cleared instead
                                // of drawing an empty image. The cache is updated only if the
                                // clear succeeds, so a failed clear is retried on the next event.
                                rc = (useSystemGraphic) ? _sbif.ClearSystemGraphic() : _sbif.ClearAppGraphic();
                                // clear was successful, save the values
                                if (rc == StandbyScreenReturnCode.OK)
                                {
                                    _currentTitle = title;
                                    _currentContent1 = content1;
                                    _currentContent2 = content2;
                                }
                            }
                            else
                            {

                                bool isHeaderX2 = false;
                                PanelProperties panelProperties;

                                //Determine if we're on a specific panel type for font rendering during header
                                if ( (_sbif.IsFeatureSupported(APIFeature.PanelProperties)) && (_sbif.GetPanelProperties(out panelProperties) == StandbyScreenReturnCode.OK))
                                {
                                        // Converts the panel diagonal from millimetres to inches.
                                        // For a 62 x 110 mm panel: sqrt(62² + 110²) ≈ 126.3 mm,
                                        // and 126.3 / 25.4 ≈ 4.97 inches.
                                        var diameter = Math.Sqrt(Math.Pow(panelProperties.PanelWidthMm, 2) + Math.Pow(panelProperties.PanelHeightMm, 2)) / 2.54 / 10;
                                        if ((panelProperties.PanelWidthMm > 0) && (panelProperties.PanelHeightMm > 0))
                                        {
                                            // Only 720- or 1080-pixel-wide panels under 5.8 inches
                                            // get double-size headers. In the example above, 4.97
                                            // inches on a 720-wide panel sets isHeaderX2.
                                            if (panelProperties.PanelWidthPixels == 720 || panelProperties.PanelWidthPixels == 1080)
                                            {
                                                // If 720p or 1080p on a small panel show larger headers
                                                if (diameter < 5.8)
                                                    isHeaderX2 = true;
                                            }
                                        }
                                }

                                // The bitmap is sized to the maximum reported by the standby
                                // screen. The header flag and graphic kind choose the layout.
                                WriteableBitmap lockimage = LockUtils.CreateLockImage(isHeaderX2, useSystemGraphic,
                                    maxWidth, maxHeight, title, content1, content2);

                                // update the image if it has changed
                                if (useSystemGraphic)
                                {
                                    // APPGRAPHIC_DURATION is passed as the graphic's duration, the
                                    // same constant used for the age check above.
                                    rc = _sbif.SetSystemGraphic(lockimage, NokiaStandbyScreen.BitDepth.Colors32bppARGB,
                                        (uint)APPGRAPHIC_DURATION, NokiaStandbyScreen.GraphicPersistency.UntilConsumed,
                                        NokiaStandbyScreen.GraphicTransparency.UseAlphaChannel,
                                        NokiaStandbyScreen.SystemGraphicRefreshOption.Immediate);
                                }
                                else
                                {
                                    rc = _sbif.SetAppGraphic(lockimage, NokiaStandbyScreen.BitDepth.Colors32bppARGB,
                                        (uint)APPGRAPHIC_DURATION, NokiaStandbyScreen.GraphicPersistency.UntilConsumed,
                                        NokiaStandbyScreen.GraphicTransparency.UseAlphaChannel,
                                        NokiaStandbyScreen.VerticalAlignment.Center,
                                        NokiaStandbyScreen.AppGraphicRefreshOption.UpdateNow);
                                }

                                // If graphiis was sent to Standby framework successfully
                                if (rc == StandbyScreenReturnCode.OK)
                                {
                                    // The timestamp and cache change only on success, so a failed
                                    // set is retried on the next registry event.
                                    _updateTimestamp = DateTime.Now;
                                    _currentTitle = title;
                                    _currentContent1 = content1;
                                    _currentContent2 = content2;
                                    WriteToLog("UpdateLockscreenInfo => RETURN CODE from setting the graphic: " + rc.ToString());
                                }

                                WriteToLog("GLANCE PIN BOARD : Title " + _currentTitle);
                                WriteToLog("GLANCE PIN BOARD : Content1 " + _currentContent1);
                                WriteToLog("GLANCE PIN BOARD : Content2 " + _currentContent2);
                                WriteToLog("GLANCE PIN BOARD : Image Width  " + maxWidth);
                                WriteToLog("GLANCE PIN BOARD : Image Height " + maxHeight);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (CEtwLogging.Instance() != null)
                    {
                        GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("ERROR");
                        GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("GLANCE PIN BOARD APPS Service Agent, exception " + (ex).ToString() + " caught in UpdateLockScreenInfo");
                        GlancePinBoardRunTime.CEtwLogging.Instance().ObaError("ERROR");
                    }
                }
                mut.ReleaseMutex();
                if (rc == StandbyScreenReturnCode.PermissionDenied)
                {
                    // Same shutdown as in RunService: the provider value becomes -1, so later
                    // provider checks take the teardown branch.
                    _glanceProvider.SetRegistryValue(REGISTRY_GLANCE_PROVIDER_KEY, REGISTRY_VALUE_OBAProvider, -1);
                }
            });
            return rc;
        }

        /// <summary>
        /// This and the two restart overrides each end in OnRunTask; they differ only in the
        /// logging and forced collections around that call.
        /// </summary>
        protected override void OnBoot()
        {
            //Perform Garbage Collection to control Memory Usage
            GC.Collect();
            GC.WaitForPendingFinalizers();

            try
            {
                OnRunTask();
                WriteToLog("GLANCE PIN BOARD OnBoot() >>> Called");
            }
            catch (Exception ex)
            {
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaError("ERROR");
                    CEtwLogging.Instance().ObaError("GLANCE PIN BOARD APPS Service Agent, exception " + ex.ToString() + " caught in OnBoot");
                    CEtwLogging.Instance().ObaError("ERROR");
                }
            }

        }

        protected override void OnRestartAfterUpdate()
        {
            try
            {
                if (CEtwLogging.Instance() != null)
                {
                    // The null check only guards this log call; WriteToLog checks the logger again
                    // itself.
                    WriteToLog("OnRestartAfterUpdate() >>> Enter\n" +
                        "GLANCE PIN BOARD APPS Service Agent, OnRestartAfterUpdate called");
                }
                OnRunTask();
            }
            catch (Exception ex)
            {
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaError("ERROR");
                    CEtwLogging.Instance().ObaError("GLANCE PIN BOARD APPS Service Agent, exception " + ex.ToString() + " caught in OnRestartAfterUpdate");
                    CEtwLogging.Instance().ObaError("ERROR");
                }
            }
            WriteToLog("GLANCE PIN BOARD OnRestartAfterUpdate() <<< Exit");

        }

        protected override void OnRestartAfterUnexpectedTermination()
        {
            //Perform Garbage Collection to control Memory Usage
            GC.Collect();
            GC.WaitForPendingFinalizers();

            try
            {
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaError("OnRestartAfterUnexpectedTermination() >>> Enter\n" +
                        "GLANCE PIN BOARD APPS Service Agent, OnRestartAfterUnexpectedTermination called");
                    // Memory statistics are logged here because this entry point follows an
                    // unexpected termination.
                    CEtwLogging.Instance().MemStats();
                }
                OnRunTask();
            }
            catch (Exception ex)
            {
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaError("ERROR");
                    CEtwLogging.Instance().ObaError("GLANCE PIN BOARD APPS Service Agent, exception " + ex.ToString() + " caught in OnRestartAfterUnexpectedTermination");
                    CEtwLogging.Instance().ObaError("ERROR");
                }
            }
        }



        /// <summary>
        /// Each log line forces a full collection and records memory statistics, which makes
        /// logging expensive. Any exception from logging is swallowed.
        /// </summary>
        private void WriteToLog(string info)
        {
            try
            {
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaInfo(info);
                    //Perform Garbage Collection to control Memory Usage
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    CEtwLogging.Instance().MemStats();
                }
            }
            catch (Exception ex)
            {
                //Perform Garbage Collection to control Memory Usage
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Set to true by each ObaFwk entry point before it calls the matching override.
        /// </summary>
        public Boolean ObaFwkActive { get; set; }

        /// <summary>
        /// This and the next two public wrappers set ObaFwkActive and then call the matching
        /// override. They log and swallow any exception the override lets through.
        /// </summary>
        public void ObaFwkOnBoot()
        {
            try
            {
                //Perform Garbage Collection to control Memory Usage
                GC.Collect();
                GC.WaitForPendingFinalizers();

                if (CEtwLogging.Instance() != null)
                {
                    WriteToLog("ObaFwkOnBoot >>> Enter");
                }
                ObaFwkActive = true;
                OnBoot();
            }
            catch (Exception ex)
            {
                String sExcept = ex.ToString();
                if (CEtwLogging.Instance() != null)
                {
                    WriteToLog("ObaFwkOnBoot: " + sExcept);
                }
            }
            if (CEtwLogging.Instance() != null)
            {
                WriteToLog("ObaFwkOnBoot <<< Exit");
            }
        }

        public void ObaFwkOnRestartAfterUnexpectedTermination()
        {
            try
            {
                //Perform Garbage Collection to control Memory Usage
                GC.Collect();
                GC.WaitForPendingFinalizers();

                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaError("OnRestartAfterUnexpectedTermination >>> Enter");
                }
                ObaFwkActive = true;
                OnRestartAfterUnexpectedTermination();
            }
            catch (Exception ex)
            {
                String sExcept = ex.ToString();
                if (CEtwLogging.Instance() != null)
                {
                    WriteToLog("ObaFwkOnBoot: " + sExcept);
                }
            }
            if (CEtwLogging.Instance() != null)
            {
                CEtwLogging.Instance().ObaError("OnRestartAfterUnexpectedTermination <<< Exit");
            }
        }

        public void ObaFwkOnRestartAfterUpdate()
        {
            try
            {
                //Perform Garbage Collection to control Memory Usage
                GC.Collect();
                GC.WaitForPendingFinalizers();

                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaError("ObaFwkOnRestartAfterUpdate >>> Enter");
                }
                ObaFwkActive = true;
                OnRestartAfterUpdate();
            }
            catch (Exception ex)
            {
                String sExcept = ex.ToString();
                if (CEtwLogging.Instance() != null)
                {
                    WriteToLog("ObaFwkOnBoot: " + sExcept);
                }
            }
            if (CEtwLogging.Instance() != null)
            {
                CEtwLogging.Instance().ObaError("ObaFwkOnRestartAfterUpdate <<< Exit");
            }
        }

        private Boolean IsGDR3()
        {
            Version v = Environment.OSVersion.Version;
            // Only major version 8 with a build below 10491 is rejected. For example, 8.0 build
            // 10328 returns false, 8.0 build 10512 returns true, and any other major version
            // passes.
            if (v.Major == 8 && v.Build < _validAKVersion)
            {
                WriteToLog("IsGDR3 check : Not vaild AK Version: " + v.Build.ToString());
                return false;
            }

            WriteToLog("IsGDR3 check is valid AK Version 10491: " + v.Build.ToString());

            return true;
        }
    }
}
