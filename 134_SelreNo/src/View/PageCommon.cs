using System;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SelreNo.Utils;

namespace SelreNo.View
{
    /// <summary>
    /// Base page for the app's pages; it starts location lookup once after a launch or
    /// reactivation, on the first layout pass of whichever page shows first.
    /// </summary>
    public class PageCommon : PhoneApplicationPage
    {
        protected bool IsPageActivated { get; set; }

        public PageCommon()
        {
            Loaded += PageLoaded;
            LayoutUpdated += PageLayoutUpdated;
            IsPageActivated = true;
        }

        protected virtual void PageLoaded(object sender, RoutedEventArgs e)
        {
        }

        protected virtual void PageLayoutUpdated(object sender, EventArgs e)
        {
            // Unhooked first so the startup work runs only on the first layout pass, not on every
            // later layout change.
            LayoutUpdated -= PageLayoutUpdated;

            // The startup state is reset to None after use, so only the first page laid out after
            // a launch or activation starts location lookup.
            if (ApplicationState.ApplicationStartup == AppOpenState.Launching)
            {
                starLocationDefault();
                ApplicationState.ApplicationStartup = AppOpenState.None;
                return;
            }

            if (ApplicationState.ApplicationStartup == AppOpenState.Activated)
            {
                startLocationGPS();
                ApplicationState.ApplicationStartup = AppOpenState.None;
            }
        }

        private void starLocationDefault()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = false;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += (senderWorker, eWorker) =>
            {
                // Runs on a background thread; the fresh launch always uses the current location
                // rather than any saved one.
                App.m_currentLocation.StartLocationServiceDefault();
                App.m_location = App.m_currentLocation;
            };
            worker.RunWorkerAsync();
        }

        private void startLocationGPS()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = false;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += (senderWorker, eWorker) =>
            {
                // Runs on a background thread, so the manual-location callback below is marshalled
                // back to the UI thread.
                App.m_currentLocation.StartLocationServiceGPS();

                IsolatedStorageSettings settings;
                lock (App.m_appSettingsLock)
                {
                    settings = IsolatedStorageSettings.ApplicationSettings;
                    if (settings.Contains(App.m_strKeyUserAllowGPS))
                    {
                        App.m_bUserAllowGPS = true;
                    }
                }

                // Restore the location saved when the application was deactivated.
                App.m_location = CLocationBase.loadLocation(PhoneApplicationService.Current.State);

                // A restored current location is dropped unless the user has allowed GPS; a manual
                // location is kept either way.
                if (!App.m_bUserAllowGPS.HasValue || !App.m_bUserAllowGPS.Value)
                {
                    if (App.m_location is CCurrentLocation)
                    {
                        App.m_location = null;
                    }
                }

                // Falls back to the current location when nothing was saved or the saved one was
                // dropped.
                if (App.m_location == null)
                {
                    App.m_location = App.m_currentLocation;
                }

                if ((App.m_location is CManualLocation) && (CManualLocation.m_manualLocationReady != null))
                {
                    // The callback touches UI, so it must run on the dispatcher, not on the worker
                    // thread.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        CManualLocation.m_manualLocationReady.Invoke();
                    });
                }
            };
            worker.RunWorkerAsync();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Cleared when leaving, so derived pages can tell whether they are still the one on
            // screen.
            IsPageActivated = false;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }
    }
}
