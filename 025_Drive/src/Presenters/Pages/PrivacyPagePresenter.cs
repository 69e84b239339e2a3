/*
 * Presents the privacy page: it sets the page title and opens one of two external privacy pages
 * from its links. Both links pass through the same online check. When the app setting says
 * offline, the page shows a go-online dialog and is handed the navigation to run; otherwise the
 * external link opens at once.
 */
using System;
using System.Windows;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;


namespace Drive.Presenters.Pages
{
    public class PrivacyPagePresenter : ApplicationPagePresenter
    {
        private IPrivacyPage privacyPage;

        /// <summary>
        /// Null until the first link is used; CheckOnlineAndProceed fills it from the application
        /// services and keeps it.
        /// </summary>
        private IAppSettingsService appSettings;

        public override void Setup(IPage page)
        {
            privacyPage = (IPrivacyPage) page;

            privacyPage.PageScrollableContainer.Title = ApplicationService.ProductNameCapital;
            privacyPage.PageScrollableContainer.TitleFlowDirection = FlowDirection.LeftToRight;

            privacyPage.PrivacyClick += OnPrivacyClicked;
            privacyPage.YourPrivacyTap += OnYourPrivacyTapped;
        }

        private void OnYourPrivacyTapped(object sender, EventArgs e)
        {
            CheckOnlineAndProceed(NavigateToYourPrivacyPage);
        }

        private void OnPrivacyClicked(object sender, EventArgs e)
        {
            CheckOnlineAndProceed(NavigateToPrivacyPage);
        }

        private void CheckOnlineAndProceed(Action proceedAction)
        {
            if (null == appSettings)
            {
                appSettings = ApplicationContext.Services.AppSettings;
            }

            // Online is read on every tap, so a change in the setting applies on the next one.
            if (!appSettings.Online)
            {
                privacyPage.ShowGoOnlineDialog(proceedAction);
            }
            else
            {
                proceedAction.Invoke();
            }
        }

        private void NavigateToPrivacyPage()
        {
            OpenLink("http://legal.example/privacy/policy");
        }

        private void NavigateToYourPrivacyPage()
        {
            OpenLink("http://legal.example/privacy/services/map-apps");
        }

        /// <summary>
        /// Both targets are absolute addresses; the UriKind.Absolute constructor throws on a
        /// relative string.
        /// </summary>
        private void OpenLink(string uriString)
        {
            var linkUri = new Uri(uriString, UriKind.Absolute);
            FwUtils.OpenExternalLink(linkUri);
        }
    }
}
