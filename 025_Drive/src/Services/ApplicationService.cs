/*
 * Wires up and drives the app's lifecycle from static methods: Initialize builds the service and
 * map factories, creates the map runtime, and then runs a chain of startup steps. Most of those
 * steps are guarded by HasStartupErrors, which reads the model's initialization state, so a step
 * that moves the state away from Initializing makes the later guarded steps skip. Shutdown,
 * Suspend, RunningInBackground and Resume are the hooks for app exit, deactivation, background
 * running and reactivation. Suspend saves model, positioning and guidance state into
 * PhoneApplicationService.Current.State, and Resume reads that same dictionary back after
 * tombstoning. The two static fields are set in Initialize and read by the event handlers it
 * subscribes.
 */
namespace Drive.Services {
    using System;
    using System.Collections.Generic;
    using System.Device.Location;
    using System.IO.IsolatedStorage;
    using System.Windows;
    using System.Windows.Navigation;
    using System.Xml.Linq;
    using Drive.Common.Assets.i18n;
    using Drive.FrameworkExtensions;
    using Drive.Model;
    using Drive.Model.Interfaces;
    using Drive.Services.Debug;
    using Drive.Services.Interfaces;
    using Drive.Utils;
    using Microsoft.Phone.Maps;
    using Microsoft.Phone.Shell;
    using Nokia.NMAA;
    using EventArgs = System.EventArgs;

    public class ApplicationService {
        /// <summary>
        /// Created once in Initialize; Shutdown and OnAppSettingsOnlineChanged dereference it, so
        /// both rely on Initialize having run first.
        /// </summary>
        public static IRuntime NmaaRuntime { get; private set; }

        /// <summary>
        /// Two-step lookup: the app resources hold only the localization key, and the string
        /// resource manager turns that key into the localized name.
        /// </summary>
        public static string ProductName {
            get {
                string resourceKey = AppResources.Get<string>("AppNameI18nKey");
                return StringResources.ResourceManager.GetString(resourceKey);
            }
        }

        public static string ProductNameCapital {
            get {
                string resourceKey = AppResources.Get<string>("AppNameCapitalI18nKey");
                return StringResources.ResourceManager.GetString(resourceKey);
            }
        }

        public static void Initialize() {
            ApplicationContext.Services = new ServiceFactory();
            ApplicationContext.Nmaa = new NmaaFactory();
            IApplicationModel appModel = ApplicationModel.Instance;
            // HasStartupErrors treats any state other than Initializing as an error, so this must
            // be set before the guarded steps below run.
            appModel.AppInitializationState = AppInitializationState.Initializing;

            MapsSettings.ApplicationContext.ApplicationId = AppResources.Get<string>("MapsSettings.ApplicationId");
            MapsSettings.ApplicationContext.AuthenticationToken = AppResources.Get<string>("MapsSettings.AuthToken");

            // Cached in a static field because OnAppSettingsOnlineChanged and
            // OnAnalyticsEnabledChanged read it later.
            appSettings = ApplicationContext.Services.AppSettings;

            ApplicationContext.Services.InAppPurchaser.ActivateAllBoughtProducts();

            NmaaRuntime = ApplicationContext.Nmaa.CreateRuntime();
            // The current online flag is copied to the runtime first, and the subscription keeps
            // it in step with later changes.
            NmaaRuntime.Connection.Online = appSettings.Online;
            appSettings.OnlineChanged += OnAppSettingsOnlineChanged;

            if (!HasStartupErrors(appModel)) {
                SetupVoiceCatalog();
            }

            if (!HasStartupErrors(appModel)) {
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

            // Runs whether or not startup errors occurred, like the purchase activation, GPS
            // simulation setup and deferred sync below.
            ApplicationContext.Services.NoAService.SignIn(true, false);

            if (!HasStartupErrors(appModel)) {
                analyticsService = ApplicationContext.Services.Analytics;
                appSettings.AnalyticsEnabledChanged += OnAnalyticsEnabledChanged;
                analyticsService.Start();
            }

            if (DebugConfig.NMAALoggingEnabled) {
                new DebugContentHandler();
            }

            if (!HasStartupErrors(appModel)) {
                ApplicationContext.Services.CountryCode.DetermineCountryCode();
            }

            if (!HasStartupErrors(appModel)) {
                ApplicationContext.Services.Guidance.DestinationReached += OnDestinationReached;
            }

            if (!HasStartupErrors(appModel)) {
                ApplicationContext.Services.MapSensors.Start();
            }

            if (!HasStartupErrors(appModel)) {
                // Clears the workaround flag only when it is set, no voices are installed and no
                // workaround update is running; any other combination leaves it as it is.
                if (ApplicationContext.Services.GuidanceSettings.NeedsWorkaroundVoiceUpdate == true &&
                    !ApplicationContext.Services.Voice.HasInstalledVoices &&
                    !ApplicationContext.Services.GuidanceSettings.WorkaroundVoiceUpdateInProgress) {

                    ApplicationContext.Services.GuidanceSettings.NeedsWorkaroundVoiceUpdate = false;
                }
            }

            if (!HasStartupErrors(appModel) && FeatureSwitcher.IsEnabled(FeatureSwitcher.Feature.MemoryLogging)) {
                MemoryLoggingService.StartMemoryLogging();
            }

            // The state moves to Initialized only if no earlier step changed it; otherwise the
            // changed state is left in place.
            if (!HasStartupErrors(appModel)) {
                appModel.AppInitializationState = AppInitializationState.Initialized;
            }

            ApplicationContext.Services.GpsSimulation.Initialize();

            // Schedules the automatic route sync with a delay argument of 1000 * 60 * 2 = 120000.
            Deferred.Execute(MyRouteStorageService.AutomaticSync, 1000 * 60 * 2);

            var currentApp = Application.Current as App;
            currentApp.NavigatingFromApplication += OnNavigatingFromApplication;
        }

        /// <summary>
        /// Updates the tile and background agent, cancels route sync and stops positioning and
        /// analytics before the runtime exits last.
        /// </summary>
        public static void Shutdown() {
            LiveTileHelper.UpdateLiveTile(false);
            BackgroundAgentHelper.SetupBackgroundAgent();

            ApplicationContext.Services.MyRouteStorage.CancelSynchronizeAsync();

            ApplicationContext.Services.Positioning.Stop();
            ApplicationContext.Services.Analytics.Stop();

            NmaaRuntime.Exit();
        }

        /// <summary>
        /// Saves model, positioning and guidance state into the phone's transient State dictionary
        /// so Resume can restore it after tombstoning.
        /// </summary>
        public static void Suspend() {
            BackgroundAgentHelper.SetupBackgroundAgent();

            IDictionary<string, object> state = PhoneApplicationService.Current.State;
            ApplicationModel.Instance.SaveStateTo(state);
            ApplicationContext.Services.Positioning.Suspend(state);
            ApplicationContext.Services.Guidance.Suspend(state);
        }

        public static void RunningInBackground() {
            LiveTileHelper.UpdateLiveTile(true);
            LiveTileHelper.StartPeriodicTileUpdate();
            BackgroundAgentHelper.SetupBackgroundAgent();
        }

        /// <summary>
        /// After tombstoning, model and guidance state come back from the saved dictionary.
        /// Otherwise the process stayed in memory and only the map sensors are restarted.
        /// Positioning resumes in both cases and is told which case applies.
        /// </summary>
        public static void Resume(bool comingFromTombstoning) {
            IDictionary<string, object> state = PhoneApplicationService.Current.State;
            if (comingFromTombstoning) {
                ApplicationModel.Instance.LoadStateFrom(state);
                ApplicationContext.Services.Guidance.Resume(state);
            } else {
                ApplicationContext.Services.MapSensors.Start();
            }

            ApplicationContext.Services.Positioning.Resume(state, comingFromTombstoning);
            LiveTileHelper.StopPeriodicTileUpdate();
            FwUtils.AddDarkTheme();
        }

        public static string GetCurrentVersionNumber() {
            // Reads the Version attribute of the App element in the packaged manifest; if the
            // element or attribute is absent, the chained calls throw.
            XDocument doc = XDocument.Load(Application.GetResourceStream(new Uri("WMAppManifest.xml", UriKind.Relative)).Stream);
            var versionNumberString = doc.Root.Element("App").Attribute("Version").Value;
            return versionNumberString;
        }

        public static void DisableCBE() {
            ApplicationContext.Services.Positioning.Stop();
        }

        public static void ResetGuidanceToStartupState() {
            ApplicationContext.Services.Guidance.Stop();
            ApplicationModel.Instance.CurrentDriveMode = ApplicationModel.DriveMode.None;
        }

        /// <summary>
        /// Runs only until the first-use voice download is done: it copies the backup voice catalog
        /// and then defers a refresh of the voice list.
        /// </summary>
        private static void SetupVoiceCatalog() {
            if (!appSettings.FTUVoiceDownloadDone) {
                VoiceHelper.CopyVoiceBackupCatalog();

                IVoiceService voiceService = ApplicationContext.Services.Voice;
                Deferred.Execute(voiceService.UpdateVoiceList, 0);
            }
        }

        /// <summary>
        /// Any state other than Initializing counts as an error, so this also returns true once the
        /// state is Initialized.
        /// </summary>
        private static bool HasStartupErrors(IApplicationModel applicationModel) {
            return applicationModel.AppInitializationState != AppInitializationState.Initializing;
        }

        private static void OnAnalyticsEnabledChanged(object sender, EventArgs e) {
            analyticsService.LoggingEnabled = appSettings.AnalyticsEnabled;
        }

        /// <summary>
        /// Ends route guidance, switches to Assistance mode and starts assistance guidance in its
        /// place.
        /// </summary>
        private static void OnDestinationReached(object sender, EventArgs e) {
            ApplicationContext.Services.Guidance.Stop();

            ApplicationModel.Instance.CurrentDriveMode = ApplicationModel.DriveMode.Assistance;

            ApplicationContext.Services.Guidance.StartAssistance();

            IAppSettingsService settings = ApplicationContext.Services.AppSettings;
            // In the background with GPS power saving on, positioning is stopped after arrival.
            if (settings.RunningInBackground && settings.GPSPowerSavingEnabled) {
                DisableCBE();
            }
        }

        private static void OnAppSettingsOnlineChanged(object sender, EventArgs e) {
            NmaaRuntime.Connection.Online = appSettings.Online;
        }

        private static void OnNavigatingFromApplication(object sender, NavigatingCancelEventArgs e) {
            LiveTileHelper.UpdateLiveTile(false);
        }

        /// <summary>
        /// Both fields are set in Initialize; analyticsService stays null when a startup error
        /// skipped the analytics step.
        /// </summary>
        private static IAppSettingsService appSettings;
        private static IAnalyticsService analyticsService;
    }
}
