/*
 * Presents the hub page for terms, privacy and notices. Privacy and notices navigate to in-app
 * pages. Terms opens an external page only when the app setting is online; otherwise the page
 * shows a go-online dialog that receives the same navigation. The page's scrollable container
 * saves its state on every navigation away, restores it only after tombstoning, and follows the
 * device orientation.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;


namespace Drive.Presenters.Pages
{
    public class TermsAndPrivacyPagePresenter : ApplicationPagePresenter
    {
        private ITermsAndPrivacyPage termsAndPrivacyPage;

        /// <summary>
        /// Fetched on the first terms click and reused after that.
        /// </summary>
        private IAppSettingsService appSettings;

        public override void Setup(IPage page)
        {
            termsAndPrivacyPage = (ITermsAndPrivacyPage) page;

            termsAndPrivacyPage.NoticesClick += OnNoticesClicked;
            termsAndPrivacyPage.PrivacyClick += OnPrivacyClicked;
            termsAndPrivacyPage.TermsClick += OnTermsClicked;
            termsAndPrivacyPage.NavigatedTo += OnNavigatedTo;
            termsAndPrivacyPage.NavigatedFrom += OnNavigatedFrom;
            termsAndPrivacyPage.OrientationChanged += OnOrientationChanged;

            termsAndPrivacyPage.PageScrollableContainer.Title = ApplicationService.ProductNameCapital;
            termsAndPrivacyPage.PageScrollableContainer.TitleFlowDirection = FlowDirection.LeftToRight;
        }

        private void OnOrientationChanged(object sender, Microsoft.Phone.Controls.OrientationChangedEventArgs e)
        {
            // Forwards each orientation change so the scrollable container can lay itself out for
            // it.
            termsAndPrivacyPage.PageScrollableContainer.Orientation = e.Orientation;
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            // On an ordinary return the container still holds its live state. Loading from
            // PageState is needed only after tombstoning, when that state was lost.
            if (termsAndPrivacyPage.ComingBackFromTombstoning)
            {
                termsAndPrivacyPage.PageScrollableContainer.LoadStateFrom(termsAndPrivacyPage.PageState);
            }
        }

        private void OnNavigatedFrom(object sender, NavigationEventArgs e)
        {
            // Saved on every navigation away, because it is not yet known whether the app will be
            // tombstoned.
            termsAndPrivacyPage.PageScrollableContainer.SaveStateTo(termsAndPrivacyPage.PageState);
        }

        private void OnTermsClicked(object sender, EventArgs e)
        {
            if (null == appSettings)
            {
                appSettings = ApplicationContext.Services.AppSettings;
            }

            // Online is read on each click, so a change in the setting takes effect on the next
            // tap.
            if (appSettings.Online)
            {
                NavigateToTermsPage();
            }
            else
            {
                ShowGoOnlineDialog(NavigateToTermsPage);
            }
        }

        private void OnPrivacyClicked(object sender, EventArgs e)
        {
            NavigationHelper.Navigate("/Pages/PrivacyPage.xaml");
        }

        private void OnNoticesClicked(object sender, EventArgs e)
        {
            NavigationHelper.Navigate("/Pages/NoticesPage.xaml");
        }

        private void ShowGoOnlineDialog(Action action)
        {
            termsAndPrivacyPage.ShowGoOnlineDialog(action);
        }

        private void NavigateToTermsPage()
        {
            var linkUri = new Uri("http://legal.example/privacy/services/terms/service", UriKind.Absolute);
            FwUtils.OpenExternalLink(linkUri);
        }
    }
}
