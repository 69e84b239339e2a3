using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Nokia.CreativeStudio.L10n.Resx;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.Model.Contracts;
using Nokia.CreativeStudio.ViewModel.AutofacIntegration;
using System.Diagnostics;
using System.Windows.Threading;
using System.Runtime.InteropServices.WindowsRuntime;

using Nokia.Metadata;



namespace Nokia.CreativeStudio
{
    public partial class App : Application, IAutofacContainerProvider
    {
        /// <summary>
        /// Created at field initialization so it already exists when the constructor calls
        /// Bootstrap, before any XAML is loaded.
        /// </summary>
        private readonly AutofacContainer _autofacContainer = new AutofacContainer();

        private INac Nac;

        public AutofacContainer AutofacContainer
        {
            get { return _autofacContainer; }
        }

        public App()
        {
            // Do bootstrap the container at first, because we need it in some of the InitializeComponents methods
            AutofacContainer.Bootstrap();

            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Language display initialization
            InitializeLanguage();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
            // Lifecycle events are raised only after the constructor returns, so Nac is resolved
            // here and is set before any Launching, Activated, Deactivated or Closing handler uses
            // it.
            Nac = AutofacContainer.Resolve<INac>();
            
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Start runs only on a fresh launch. A return from the background goes through
            // Activate instead.
            Nac.Start();
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            Nac.Activate();

            // A false value means the process was torn down while in the background, so in-memory
            // state is gone and must be reloaded from isolated storage. The flag is only ever set
            // to true here.
            if (e.IsApplicationInstancePreserved == false)
            {
                WasTombstoned = true;
            }
            
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // The service is deactivated before editing state is written.
            Nac.Deactivate();

            // Editing state is saved on deactivation only; Closing does not save it.
            PreserveEditingState();
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            Nac.Stop();
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // The exception is not marked handled, so the app still terminates after the optional
            // debugger break.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // Guards against building a second frame and attaching the handlers twice.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // RootVisual is set only on the first navigation, so the splash screen stays up until
            // a page is ready. The handler then detaches itself.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Handle reset requests for clearing the backstack
            RootFrame.Navigated += CheckForResetNavigation;

            // Assign the URI-mapper class to the application frame.
            RootFrame.UriMapper = new CustomUriMapper();

            // Ensure we don't initialize again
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

        /// <summary>
        /// A Reset navigation only arms the clearing step. The back stack is cleared on the
        /// navigation that follows it.
        /// </summary>
        private void CheckForResetNavigation(object sender, NavigationEventArgs e)
        {
            // If the app has received a 'reset' navigation, then we need to check
            // on the next navigation to see if the page stack should be reset
            if (e.NavigationMode == NavigationMode.Reset)
                RootFrame.Navigated += ClearBackStackAfterReset;
        }

        private void ClearBackStackAfterReset(object sender, NavigationEventArgs e)
        {
            // Unregister the event so it doesn't get called again
            RootFrame.Navigated -= ClearBackStackAfterReset;

            // Only clear the stack for 'new' (forward) and 'refresh' navigations
            if (e.NavigationMode != NavigationMode.New && e.NavigationMode != NavigationMode.Refresh)
                return;

            // For UI consistency, clear the entire page stack
            while (RootFrame.RemoveBackEntry() != null)
            {
                // RemoveBackEntry returns null once the stack is empty, which ends the loop.
                ; // do nothing
            }
        }

        #endregion

        // Initialize the app's font as defined by the ResourceLanguage resource string;
        // the flow direction is always left to right.
        //
        // For more info on localizing Windows Phone apps see http://go.microsoft.com/fwlink/?LinkId=262072.
        //
        public static bool WasTombstoned { get; set; }
        /// <summary>
        /// RootFrame must already exist, so this has to run after InitializePhoneApplication.
        /// </summary>
        private void InitializeLanguage()
        {
            try
            {
				// Set the font to match the display language defined by the
                // ResourceLanguage resource string for each supported language.
                RootFrame.Language = XmlLanguage.GetLanguage(AppResources.ResourceLanguage);
                RootFrame.FlowDirection = FlowDirection.LeftToRight;
            }
            catch
            {
                // If an exception is caught here it is most likely due to
                // ResourceLangauge not being correctly set to a supported language
                // code.

                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }

                // Rethrown so that a bad ResourceLanguage value stops startup instead of letting
                // the app run with the wrong language settings.
                throw;
            }
        }

        /// <summary>
        /// Static so that pages and services can reach the frame through App.RootFrame. Only this
        /// class assigns it.
        /// </summary>
        public static PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// The image file is written directly, but every settings change stays in memory until the
        /// final Save. Save must remain the last step, or the stored keys may not reach storage.
        /// </summary>
        private void PreserveEditingState()
        {
            StoreEditingHistory();
            StoreImage();
            StoreImageName();
            StoreImagePath();
            StoreImageAdjusts();
            IsolatedStorageSettings.ApplicationSettings.Save();
        }

        private void StoreEditingHistory()
        {
            var appSettings = IsolatedStorageSettings.ApplicationSettings;
            var editHistoryManager = AutofacContainer.Resolve<EditHistoryManager>();
            if (!editHistoryManager.IsEmpty)
            {
                var serialized = editHistoryManager.Serialize();
                // IsolatedStorageSettings.Add throws when the key already exists, so existing keys
                // are overwritten through the indexer instead.
                if (appSettings.Contains("editingHistory"))
                {
                    appSettings["editingHistory"] = serialized;
                }
                else
                {
                    appSettings.Add("editingHistory", serialized);
                }
            }
            else
            {
                // An empty history removes the key, so an older history cannot be restored with a
                // different photo.
                if (appSettings.Contains("editingHistory")) appSettings.Remove("editingHistory");
            }
        }

        /// <summary>
        /// The path is stored only for photos that came from a file. Otherwise the key is removed,
        /// and the image bytes saved by StoreImage are used instead.
        /// </summary>
        private void StoreImagePath()
        {
            var appSettings = IsolatedStorageSettings.ApplicationSettings;
            var editingContextFactory = AutofacContainer.Resolve<EditingContextFactory>();
            var editContext = editingContextFactory.CurrentContext;
            if (editContext != null && editContext.Photo.ImagePath != null)
            {
                if (appSettings.Contains("imagePath"))
                {
                    appSettings["imagePath"] = editContext.Photo.ImagePath;
                }
                else
                {
                    appSettings.Add("imagePath", editContext.Photo.ImagePath);
                }
            }
            else
            {
                if (appSettings.Contains("imagePath")) appSettings.Remove("imagePath");
            }
        }

        private void StoreImageName()
        {
            var appSettings = IsolatedStorageSettings.ApplicationSettings;
            var editingContextFactory = AutofacContainer.Resolve<EditingContextFactory>();
            var editContext = editingContextFactory.CurrentContext;
            // ImageName is stored whenever a context exists, even if the name itself is null.
            if (editContext != null)
            {
                if (appSettings.Contains("imageName"))
                {
                    appSettings["imageName"] = editContext.Photo.ImageName;
                }
                else
                {
                    appSettings.Add("imageName", editContext.Photo.ImageName);
                }
            }
            else
            {
                if (appSettings.Contains("imageName")) appSettings.Remove("imageName");
            }
        }

        private void StoreImage()
        {
            var isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
            var editingContextFactory = AutofacContainer.Resolve<EditingContextFactory>();
            var editContext = editingContextFactory.CurrentContext;
            // A photo with a path can be reloaded from that path, so the raw bytes are written
            // only when there is no path.
            if (editContext != null && editContext.Photo.ImagePath == null) // store image only if we didn't cook it from file
            {
                // CreateFile replaces any earlier imageData file, and the whole ImageData buffer
                // is written.
                using (var imageData = isolatedStorage.CreateFile("imageData"))
                    imageData.Write(editContext.Photo.ImageData, 0, editContext.Photo.ImageData.Length);
            }
        }

        private void StoreImageAdjusts()
        {

            var appSettings = IsolatedStorageSettings.ApplicationSettings;
            var editingContextFactory = AutofacContainer.Resolve<EditingContextFactory>();
            var editContext = editingContextFactory.CurrentContext;
            if (editContext != null)
            {
                var adjustParams = editContext.ImageAdjust;
                if (appSettings.Contains("ImageAdjust"))
                {
                    appSettings["ImageAdjust"] = ImageParamsSerializer.ToDictionary(adjustParams);
                }
                else
                {
                    appSettings.Add("ImageAdjust", ImageParamsSerializer.ToDictionary(adjustParams));
                }

                // The current region of interest is saved next to the adjustments so the view can
                // be restored as well as the parameters.
                if (appSettings.Contains("ImageCurrentRoi"))
                {
                    appSettings["ImageCurrentRoi"] = ImageParamsSerializer.ToDictionary(editContext.CurrentRegionOfInterest);
                }
                else
                {
                    appSettings.Add("ImageCurrentRoi", ImageParamsSerializer.ToDictionary(editContext.CurrentRegionOfInterest));
                }

                // The key is removed when there is no depth-of-field mask, so a mask from an
                // earlier edit is not applied on restore.
                if (appSettings.Contains("dofMask"))
                {
                    if (adjustParams.DofEffect != null && adjustParams.DofEffect.HasMask)
                    {
                        // The mask is stored as a plain byte array.
                        appSettings["dofMask"] = adjustParams.DofEffect.SegmentationMaskData.ToArray();
                    }
                    else
                    {
                        appSettings.Remove("dofMask");
                    }
                }
                else
                {
                    if (adjustParams.DofEffect != null && adjustParams.DofEffect.HasMask)
                    {
                        appSettings.Add("dofMask", adjustParams.DofEffect.SegmentationMaskData.ToArray());
                    }
                }

                if (adjustParams.ColorPopEffect != null)
                {
                    if (appSettings.Contains("colorpopData"))
                    {
                        if (adjustParams.ColorPopEffect.HasMask)
                        {
                            // The pixel mask is compressed before it goes into the settings store.
                            appSettings["colorpopData"] = CompressionHelper.Compress(adjustParams.ColorPopEffect.PixelMask);
                        }
                    }
                    else
                    {
                        if (adjustParams.ColorPopEffect.HasMask)
                        {
                            appSettings.Add("colorpopData", CompressionHelper.Compress(adjustParams.ColorPopEffect.PixelMask));
                        }
                    }

                }
            }
        }
    }
}
