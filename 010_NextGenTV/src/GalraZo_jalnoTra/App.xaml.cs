/*
 * Sets up the phone application and starts a separate runtime once the first page is shown. The
 * constructor hooks unhandled exceptions, turns on the frame rate counter when a debugger is
 * attached, loads the XAML, then builds the root frame. That frame's first Navigated event runs
 * CompleteInitializePhoneApplication. It makes the frame the root visual and detaches itself. When
 * org.luaj.vm.Platform.Instance is null, it passes the first page and this assembly to
 * MainPageImpl.Instance.initialize. On closing, the shared WinmoEvent is told the app deactivated.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Coding4Fun.Phone.Controls;
using com.quanezo.tdata.iface;
using com.quanezo.tdata.impl;
using com.quanezo.tdata.sys;
using dorledex;
using crl.android.pm98.utils;
using com.elb.mobibaseapp.core;
using com.elb.mobibaseapp.platform.shareddata;
using com.prirovel.client.sys.evnt;
using dorledex.CustomControls;
using System.IO.IsolatedStorage;
using System.Reflection;

namespace GalraZo_jalnoTra
{
    public partial class App : Application
    {
        public ProgramCollection programs;
        /// <summary>
        /// Makes InitializePhoneApplication run once, so a repeat call neither replaces RootFrame
        /// nor subscribes its handlers twice.
        /// </summary>
        private bool phoneApplicationInitialized = false;
        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            UnhandledException += Application_UnhandledException;
            if (Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

            InitializeComponent();
            InitializePhoneApplication();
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
            WinmoEvent evn = WinmoEvent.getWinmoEvnet();
            // Only closing signals this. The Deactivated handler is empty, so a tombstoned app
            // sends nothing.
            evn.deactivated();
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
                Debugger.Break();
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // e.Handled is never set, so after the break the exception keeps its default handling.
            if (Debugger.IsAttached)
                Debugger.Break();
        }

        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // A TransitionFrame, so page changes can be animated. It is not shown until
            // CompleteInitializePhoneApplication assigns it to RootVisual.
            RootFrame = new TransitionFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;
            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;
            // Unsubscribed here so later navigations do not set the root visual or initialize
            // again.
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
            if (org.luaj.vm.Platform.Instance == null)
            {
                // Casts the first navigated content to PhoneApplicationPage; content of any other
                // type throws InvalidCastException.
                MainPageImpl.Instance.initialize((PhoneApplicationPage)RootFrame.Content, Assembly.GetExecutingAssembly());
            }
        }
    }
}
