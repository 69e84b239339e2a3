using System.Windows;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telnezo.Common.Controllers;

namespace Telnezo
{
    /// <summary>
    /// The app: its frame, the view-model locator and the app's strings (App.xaml), the analytics tracker's id, and
    /// the API session, which is resumed when the app comes back from the background.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>The analytics tracker that the pages report their views to.</summary>
        public const string AppTrackingId = "UA-TELNEZO-1";

        public App()
        {
            InitializeComponent();
            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;
        }

        public static PhoneApplicationFrame RootFrame { get; private set; }

        public static Dispatcher Dispatcher
        {
            get { return RootFrame.Dispatcher; }
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            if (!e.IsApplicationInstancePreserved)
            {
                TelnezoClientFactory.Resume();
            }
        }
    }
}
