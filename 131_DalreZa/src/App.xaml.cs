/*
 * Sets up the application shell. It creates one root navigation frame and shows it once the first
 * page has navigated. It applies the startup UI culture to that frame. While a debugger is
 * attached, it breaks on navigation failures and unhandled exceptions. ChangeLanguage sets the
 * thread cultures and AppResources.Culture, so resource strings read afterwards come from the
 * chosen language.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using DalreZa.L10n.Resx;
using System.Globalization;
using System.Threading;

namespace DalreZa
{
    public partial class App : Application
    {
        public PhoneApplicationFrame RootFrame { get; private set; }
        private bool phoneApplicationInitialized = false;

        public App()
        {
            // Subscribed before the rest of construction, so exceptions raised while initializing
            // also reach Application_UnhandledException.
            UnhandledException += Application_UnhandledException;
            InitializeComponent();
            InitializePhoneApplication();
            if (Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
                // Keeps the app from being deactivated while the user is idle, so the device
                // locking does not interrupt a debugging session.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {

        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        #region Phone application initialization

        private void InitializePhoneApplication()
        {
            // The flag turns a second call into a no-op, so only one frame and one set of frame
            // handlers ever exist.
            if (phoneApplicationInitialized)
                return;

            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;


            // The frame's language is taken once from CurrentUICulture, e.g. "fr-FR" gives the
            // fr-FR XmlLanguage. ChangeLanguage does not update it later.
            RootFrame.Language =
                System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentUICulture.Name);
        }


        public void ChangeLanguage(string language)
        {
            // CultureInfo throws for a name it does not recognise. For "ko-KR", both thread
            // cultures and AppResources.Culture become Korean.
            CultureInfo newCulture = new CultureInfo(language);

            Thread.CurrentThread.CurrentCulture = newCulture;
            Thread.CurrentThread.CurrentUICulture = newCulture;

            AppResources.Culture = newCulture;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {

            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Unsubscribing here makes the RootVisual assignment run for the first navigation
            // only.
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
