/*
 * Presents the notices page: it sets the page title and handles two links. The open-source link
 * goes straight to an in-app page. The suppliers link opens an external web page, but first checks
 * the online setting. When offline, it asks the page to show a go-online dialog and hands over the
 * navigation for the page to run.
 */
using System;
using System.Windows;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;


namespace Drive.Presenters.Pages
{
    public class NoticesPagePresenter : ApplicationPagePresenter
    {
        private INoticesPage noticesPage;

        /// <summary>
        /// Fetched on first use in CheckOnlineAndProceed and reused after that.
        /// </summary>
        private IAppSettingsService appSettings;

        public override void Setup(IPage page)
        {
            noticesPage = (INoticesPage) page;

            noticesPage.PageScrollableContainer.Title = ApplicationService.ProductNameCapital;
            noticesPage.PageScrollableContainer.TitleFlowDirection = FlowDirection.LeftToRight;

            noticesPage.OpenSourceClick += OnOpenSourceClicked;
            noticesPage.SuppliersClick += OnSuppliersClicked;
        }

        private void OnSuppliersClicked(object sender, EventArgs e)
        {
            CheckOnlineAndProceed(NavigateToSuppliersPage);
        }

        private void OnOpenSourceClicked(object sender, EventArgs e)
        {
            NavigationHelper.Navigate("/Pages/OpenSourceSoftwarePage.xaml");
        }

        private void CheckOnlineAndProceed(Action proceedAction)
        {
            if (null == appSettings)
            {
                appSettings = ApplicationContext.Services.AppSettings;
            }

            // Online is read on every click, so a later change in the setting takes effect on the
            // next tap.
            if (!appSettings.Online)
            {
                noticesPage.ShowGoOnlineDialog(proceedAction);
            }
            else
            {
                proceedAction.Invoke();
            }
        }

        private void NavigateToSuppliersPage()
        {
            OpenLink("http://maps.example/supplier-notices.html");
        }

        /// <summary>
        /// The UriKind.Absolute constructor throws on a relative string, so callers must pass a
        /// full address.
        /// </summary>
        private void OpenLink(string uriString)
        {
            var linkUri = new Uri(uriString, UriKind.Absolute);
            FwUtils.OpenExternalLink(linkUri);
        }
    }
}
