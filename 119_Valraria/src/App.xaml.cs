/*
 * Ties the phone application's lifetime to a Sterling database kept in isolated storage and to the
 * view models loaded through ViewModelLocator. The constructor builds the root frame, forces a
 * fixed dark palette onto the theme brushes and registers shared resources. A fresh launch wipes
 * the Sterling folder, then activates the engine and loads the models. Activation reactivates the
 * engine and reloads the models, and if that throws it wipes the store and starts fresh.
 * Deactivation saves the models before disposing the engine; closing disposes it, saves settings
 * and deletes root-level recorded video files.
 */
namespace Valraria
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Navigation;

    using global::Valraria.InfraStructure.Utilities;
    using global::Valraria.InfraStructure.Utilities.Settings;
    using global::Valraria.ViewModel;

    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;

    using velneNex.Umbrella;
    using velneNex.Umbrella.Extensions;

    using Valraria.Extensions;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Application lifetime")]
    public partial class App
    {
        /// <summary>
        /// Specifies the base path to the installed sterling databases
        /// </summary>
        private const string BASE_PATH = "ValrariaSterling/";

        /// <summary>
        /// An instance of our own database
        /// </summary>
        private static Wintellect.Sterling.ISterlingDatabaseInstance _database;

        // engine
        private static Wintellect.Sterling.SterlingEngine _engine;

        // logger
        private static Wintellect.Sterling.SterlingDefaultLogger _logger;
        /// <summary>
        /// Set from Logging.Instance in the constructor; every catch block in this class writes
        /// through it, so it must exist before any lifecycle handler runs.
        /// </summary>
        private Valraria.InfraStructure.Utilities.ILogging _errorLogger;
        /// <summary>
        /// Returns null until _ActivateEngine succeeds, and again after _DeactivateEngine clears
        /// the static field.
        /// </summary>
        public static Wintellect.Sterling.ISterlingDatabaseInstance Database
        {
            get { return App._database; }
        }

        /// <summary>
        /// Created once by InitializePhoneApplication; it only becomes the RootVisual after its
        /// first navigation completes.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        public Module Module
        {
            get { return _module; }
        }
        /// <summary>
        /// Its Init call is the constructor's first step, ahead of logging and XAML loading.
        /// </summary>
        private readonly Module _module = new Module();

        #region Construction and Initialization

        /// <summary>
        /// InitializeComponent loads the application's XAML resources, so ChangeColors and the
        /// resource additions below must run after it; RootFrame must also exist before the
        /// lifecycle handlers subscribe to its navigation.
        /// </summary>
        public App()
        {
            this.Module.Init();
            this._errorLogger = Logging.Instance;
            this.UnhandledException += this.Application_UnhandledException;
            this.InitializeComponent();

            this.InitializePhoneApplication();

            // Debug-only diagnostics: the frame-rate counter is shown, and user idle detection is
            // turned off so the screen lock does not deactivate the app during a debug session.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                Current.Host.Settings.EnableFrameRateCounter = true;
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
                ixvono.Counter.EnableMemoryCounter = true;
            }

            this.ChangeColors();

            // Resource values
            this.Resources.Add("UserSettings", UserSettings.Instance);
            // Adds TapButton to the types that get the tilt animation when pressed.
            Microsoft.Phone.Controls.TiltEffect.TiltableItems.Add(typeof(velneNex.Umbrella.Views.Controls.TapButton));

            // Registered in code rather than in XAML, so this key only resolves once the
            // constructor has run.
            this.Resources.Add("anyToVisibilityConverter", new velneNex.Umbrella.Views.Converters.AnyToVisibilityConverter());
        }

        /// <summary>
        /// Changes the Color of existing SolidColorBrush resources in place, giving a
        /// white-on-black palette whatever the system theme. Because the brushes are changed rather
        /// than replaced, elements that already use them update too. Each key must exist and hold a
        /// SolidColorBrush; otherwise the "as" cast yields null and the assignment throws.
        /// </summary>
        private void ChangeColors()
        {
            var color1 = (Application.Current.Resources["PhoneAccentBrush"] as System.Windows.Media.SolidColorBrush).Color;
            (Application.Current.Resources["PhoneForegroundBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Colors.White;
            (Application.Current.Resources["PhoneBackgroundBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Colors.Black;
            (Application.Current.Resources["PhoneContrastBackgroundBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Colors.White;
            (Application.Current.Resources["PhoneContrastForegroundBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Colors.Black;
            (Application.Current.Resources["PhoneDisabledBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Color.FromArgb(0x66, 0xFF, 0xFF, 0xFF);
            (Application.Current.Resources["PhoneSubtleBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Color.FromArgb(0x99, 0xFF, 0xFF, 0xFF);
            (Application.Current.Resources["TransparentBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF);
            (Application.Current.Resources["PhoneSemitransparentBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Color.FromArgb(0xAA, 0x00, 0x00, 0x00);
            (Application.Current.Resources["PhoneChromeBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Color.FromArgb(0xff, 0x1F, 0x1F, 0x1F);
            (Application.Current.Resources["PhoneTextBoxForegroundBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Colors.Black;
            (Application.Current.Resources["PhoneTextBoxEditBorderBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Colors.White;
            (Application.Current.Resources["PhoneTextBoxReadOnlyBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Color.FromArgb(0x77, 0x00, 0x00, 0x00);
            (Application.Current.Resources["PhoneTextBoxEditBackgroundBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Colors.White;
            (Application.Current.Resources["PhoneTextBoxBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Colors.LightGray;
            (Application.Current.Resources["PhoneTextCaretBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Colors.Black;
            (Application.Current.Resources["PhoneTextBoxSelectionForegroundBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Colors.White;
            (Application.Current.Resources["PhoneRadioCheckBoxBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Color.FromArgb(0xBF, 0xFF, 0xFF, 0xFF);
            (Application.Current.Resources["PhoneRadioCheckBoxCheckBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Color.FromArgb(0xFF, 0x00, 0x00, 0x00);
            (Application.Current.Resources["PhoneRadioCheckBoxPressedBrush"] as System.Windows.Media.SolidColorBrush).Color = System.Windows.Media.Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
        }

        /// <summary>
        /// Creates and activates a sterling data database and engine
        /// </summary>
        /// <returns></returns>
        private void _ActivateEngine()
        {
            // Activate runs before RegisterDatabase, which roots the database's isolated-storage
            // driver at BASE_PATH. If any step throws, only the message is logged and the statics
            // keep whatever was already assigned, so _engine can be set while _database stays
            // null.
            try
            {
                _engine = new Wintellect.Sterling.SterlingEngine();
                // This is the logger that _DeactivateEngine later detaches.
                _logger = new Wintellect.Sterling.SterlingDefaultLogger(Wintellect.Sterling.SterlingLogLevel.Information);
                _engine.Activate();
                _database = _engine.SterlingDatabase.RegisterDatabase<Valraria.InfraStructure.Utilities.DataStorage.TombstoneDatabase>(new Wintellect.Sterling.IsolatedStorage.IsolatedStorageDriver(BASE_PATH));
            }
            catch (Exception ex)
            {
                this._errorLogger.PrintToAppErrorLog(string.Format(CultureInfo.InvariantCulture, "App::_ActivateEngine Exception: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Deletes all sterling files if exist
        /// </summary>
        private void DeleteAllSterlingFiles()
        {
            try
            {
                // The store handle is disposed when the block ends; the Sterling folder itself is
                // kept and only its contents are removed.
                using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Path.GetDirectoryName("ValrariaSterling/") gives "ValrariaSterling", because
                    // the trailing slash makes the whole name the directory part.
                    this.RecursiveDeleteFolder(Path.GetDirectoryName(BASE_PATH), isoStore);
                }
            }
            catch (Exception ex)
            {
                this._errorLogger.PrintToAppErrorLog(string.Format(CultureInfo.InvariantCulture, "App::DeleteAllSterlingFiles Exception: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Delete folder recursively
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="isoStore"></param>
        private void RecursiveDeleteFolder(string folder, IsolatedStorageFile isoStore)
        {
            // Returns quietly for an empty name or a missing folder, so wiping an empty store does
            // nothing.
            if (string.IsNullOrEmpty(folder))
                return;
            try
            {
                if (!isoStore.DirectoryExists(folder))
                    return;
                // Deletes this folder's own files first, then empties each subfolder recursively
                // and deletes it. For ValrariaSterling/a/x.dat: the root has no files, the call
                // for "ValrariaSterling/a" deletes x.dat, and then "a" is deleted.
                foreach (string fname in isoStore.GetFileNames(folder + "/*"))
                    isoStore.DeleteFile(Path.Combine(folder, fname)); // removes all files
                // recursive:
                foreach (string dname in isoStore.GetDirectoryNames(folder + "/*"))
                {
                    this.RecursiveDeleteFolder(Path.Combine(folder, dname), isoStore);
                    isoStore.DeleteDirectory(Path.Combine(folder, dname));    // removes all emptyfolders
                }
            }
            catch (Exception ex)
            {
                // An exception abandons the rest of this folder level only; it is logged and not
                // rethrown, so the caller's loop carries on.
                _errorLogger.PrintToAppErrorLog(string.Format(CultureInfo.InvariantCulture, "App::RecursiveDeleteFolder Exception: {0}", ex.Message));
            }
        }


        /// <summary>
        /// Detaches the logger and unregisteres sterling from the database.
        /// </summary>
        private void _DeactivateEngine()
        {
            // Each step checks for null, so calling this before any activation, or twice, only
            // clears the fields.
            if (_logger != null && _engine != null)
            {
                _logger.Detach();
            }

            if (_engine != null)
            {
                _engine.Dispose();
            }

            // Clearing the statics makes Database return null and lets the next _ActivateEngine
            // build a new engine.
            _database = null;
            _engine = null;
        }
        #endregion

        #region Phone Application Framework Setup

        #region Application Events

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Wiping first means a fresh launch never reads data left in the Sterling store by an
            // earlier session.
            this.DeleteAllSterlingFiles();
            this.InitializeViewModels();
        }

        [SuppressMessage("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "Short life disposable")]
        private void InitializeViewModels()
        {
            // The engine is activated before LoadModel runs; a fresh launch passes false as
            // LoadModel's first argument.
            this._ActivateEngine();
            ViewModelLocator.LoadModel(false, _errorLogger);
            // Take(1) runs CheckConnection once, on the first Navigated event, after which the
            // subscription completes; errors go to the empty handler.
            this.RootFrame.ObserveNavigated().Take(1).Subscribe(_ => ViewModelLocator.MainStatic.CheckConnection(), ex => { });
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        [SuppressMessage("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "Short life disposable")]
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            try
            {
                this._ActivateEngine();
                // IsApplicationInstancePreserved is false when the process was tombstoned, so
                // LoadModel receives true only when in-memory state was lost.
                ViewModelLocator.LoadModel(!e.IsApplicationInstancePreserved, _errorLogger);
                this.RootFrame.ObserveNavigated().Take(1).Subscribe(_ => ViewModelLocator.MainStatic.CheckConnection(), ex => { });
            }
            catch (Exception ex)
            {
                // Recovery path: log the error, wipe the Sterling files, dispose the engine, then
                // start again just as a fresh launch does.
                this._errorLogger.PrintToAppErrorLog(ex);
                this.DeleteAllSterlingFiles();
                this._DeactivateEngine();
                this.InitializeViewModels();
            }
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // SaveModel runs while the engine and database are still active; the engine is
            // disposed only afterwards.
            ViewModelLocator.SaveModel();

            this._DeactivateEngine();

            UserSettings.Instance.SaveSettings();
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            // Unlike Deactivated, this does not call SaveModel; the Sterling files left behind are
            // wiped at the next launch.
            this._DeactivateEngine();

            UserSettings.Instance.SaveSettings();

            ViewModelLocator.Cleanup();

            // Recordings are removed only on closing, so they survive deactivation.
            this.DeleteAllRecordedFiles();
        }

        /// <summary>
        /// Deletes all recorded files if there is any (recorded files from a previous recording)
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "app launching")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "waring, not an error")]
        private void DeleteAllRecordedFiles()
        {
            try
            {
                using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    var p = isoFile.GetFileNames("/*.mp4*");
                    foreach (var f in p)
                    {
                        isoFile.DeleteFile(f);
                    }
                }
            }
            catch (Exception ex)
            {
                this._errorLogger.PrintToAppErrorLog(string.Format(CultureInfo.InvariantCulture, "App::DeleteAllRecordedFiles Exception: {0}", ex.Message));
            }
        }
        #endregion

        #endregion

        void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Acts only when a debugger is attached; otherwise the handler does nothing.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // The exception goes to both loggers, and user settings are saved before deciding
            // whether to break.
            this.Log().Error("Application_UnhandledException", e.ExceptionObject);
            this._errorLogger.PrintToAppErrorLog(e.ExceptionObject);
            UserSettings.Instance.SaveSettings();

            // With no debugger attached, setting Handled keeps the application running instead of
            // letting the runtime end it.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                System.Diagnostics.Debugger.Break();
            }
            else
                e.Handled = true;
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;
        
        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // The flag makes repeat calls return at once, so the frame and its handlers are set up
            // only once.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new TransitionFrame();
            // CompleteInitializePhoneApplication sets RootVisual on the first navigation and then
            // unsubscribes itself.
            RootFrame.Navigated += this.CompleteInitializePhoneApplication;
            // Every navigation URI passes through ValrariaUriMapper before the frame resolves it.
            RootFrame.UriMapper = new ValrariaUriMapper();
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
