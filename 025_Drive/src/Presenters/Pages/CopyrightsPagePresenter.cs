using System;
using Drive.FrameworkExtensions;
using System.Windows;
using System.Net.NetworkInformation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Drive.Pages.Interfaces;
using Drive.Services.Interfaces;
using Drive.Presenters.Pages.Interfaces;
using Drive.Services;

namespace Drive.Presenters.Pages
{
    public class CopyrightsPagePresenter : ICopyrightsPagePresenter
    {
        private ICopyrightsPage copyrightsPage;
        /// <summary>
        /// Resolved lazily on the first site request.
        /// </summary>
        IAppSettingsService appSettings;

        public CopyrightsPagePresenter(ICopyrightsPage page)
        {
            copyrightsPage = page;
            copyrightsPage.OrientationChanged += OnPageOrientationChanged;
        }

        public void NavigateToSRTMSite()
        {
            Uri uri = new Uri("http://srtm.csi.cgiar.org", UriKind.Absolute);
            GoToSite(uri);
        }

        public void NavigateToOnPlanetarySite()
        {
            Uri uri = new Uri("http://planetaryvisions.com", UriKind.Absolute);
            GoToSite(uri);
        }

        public void NavigateToNavInfoSite()
        {
            Uri uri = new Uri("http://www.nav2.com.cn", UriKind.Absolute);
            GoToSite(uri);
        }

        public void NavigateToNavTeqSite()
        {
            Uri uri = new Uri("http://www.navteq.com", UriKind.Absolute);
            GoToSite(uri);
        }

        /// <summary>
        /// Internal navigation, so the online setting is not checked.
        /// </summary>
        public void NavigateToOpenSourcePage()
        {
            NavigationHelper.Navigate("/Pages/OpenSourceSoftwarePage.xaml");
        }

        private void OnPageOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            copyrightsPage.PageScrollableContainer.Orientation = e.Orientation;
        }

        private void GoToSite(Uri uri)
        {
            if (appSettings == null)                    
            {                    
                ResolveAppSettingsService();
            }

            // Decided from the app's own online setting, not from the network state.
            Boolean isOnline = appSettings.Online;

            if (isOnline)
            {
                FwUtils.OpenExternalLink(uri);
            }
            else
            {
                ShowGoOnlineDialog(uri);
            }
        }

        private void ShowGoOnlineDialog(Uri uri)
        {
            // The lambda captures the URI so that exact link opens if the dialog runs the action.
            copyrightsPage.ShowGoOnlineDialog(() => FwUtils.OpenExternalLink(uri));
        }

        private void ResolveAppSettingsService()
        {
            appSettings = ApplicationContext.Services.AppSettings;
        }

    }
}
