using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace Launcher
{
    public partial class App : Application
    {
        /// <summary>
        /// The application's root frame; the phone navigates it to the start page, MainPage.xaml.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            InitializeComponent();

            RootFrame = new PhoneApplicationFrame();
            // The frame becomes RootVisual once its first navigation completes.
            RootFrame.Navigated += CompleteInitializePhoneApplication;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
