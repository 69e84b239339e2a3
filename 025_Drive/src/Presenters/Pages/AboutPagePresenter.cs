/*
 * Wires up the About page. Setup stores the page, writes the app and map version texts, subscribes
 * to navigation, orientation and tap events, sets the page title, and hides the improvement item
 * when analytics consent is handled centrally and the credits item when that feature is switched
 * off. Taps on terms, improvement and credits navigate to internal pages; the support tap opens an
 * external help link, first asking the user to go online when the app is offline. The scroll
 * position is saved on every navigation away but restored only after tombstoning.
 */
using System;
using System.Windows;
using Drive.Pages.Interfaces;
using Drive.Presenters.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Microsoft.Phone.Controls;
using Drive.Presenters.Controls.Interfaces;
using Drive.FrameworkExtensions;
using Drive.Utils;

namespace Drive.Presenters.Pages
{
    public class AboutPagePresenter : ApplicationPagePresenter
    {
        /// <summary>
        /// Set by Setup; every handler relies on Setup having run first.
        /// </summary>
        IAboutPage aboutPage;
        /// <summary>
        /// Resolved lazily on the first support tap.
        /// </summary>
        IAppSettingsService appSettings;

        public override void Setup(IPage page)
        {
            // Throws if the page does not implement IAboutPage.
            aboutPage = (IAboutPage)page;
            SetVersionTexts();
            aboutPage.NavigatedTo += OnNavigatedTo;
            aboutPage.NavigatedFrom += OnNavigatedFrom;
            aboutPage.OrientationChanged += OnOrientationChanged;
            aboutPage.CreditsTapped += OnCreditsTapped;
            aboutPage.SupportTapped += OnSupportTapped;
            aboutPage.TermsAndPrivacyTapped += OnTermsAndPrivacyTapped;
            aboutPage.PageScrollableContainer.Title = ApplicationService.ProductNameCapital;
            // The title is always laid out left to right.
            aboutPage.PageScrollableContainer.TitleFlowDirection = FlowDirection.LeftToRight;

            // With centralized consent the item is hidden and its tap handler is never attached.
            if (ApplicationContext.Services.Analytics.HasCentralizedConsent)
            {
                aboutPage.SetImprovementItemVisibility(System.Windows.Visibility.Collapsed);
            }
            else
            {
                aboutPage.ImprovementTapped += OnImprovementTapped;
            }
            bool isCreditsAvailable = FeatureSwitcher.IsEnabled(FeatureSwitcher.Feature.Credits);
            if (!isCreditsAvailable)
            {
                aboutPage.SetCreditsItemVisibility(System.Windows.Visibility.Collapsed);
            }           
        }

        private void OnTermsAndPrivacyTapped(object sender, EventArgs e)
        {
            NavigationHelper.Navigate("/Pages/TermsAndPrivacyPage.xaml");
        }

        private void OnImprovementTapped(object sender, EventArgs e)
        {
            NavigationHelper.Navigate("/Pages/ImprovementProgramPage.xaml");
        }

        private void OnCreditsTapped(object sender, EventArgs e)
        {
            NavigationHelper.Navigate("/Pages/CreditsPage.xaml");
        }

        private void OnSupportTapped(object sender, EventArgs e)
        {
            if (appSettings == null)
            {
                appSettings = ApplicationContext.Services.AppSettings;
            }

            Boolean isOnline = appSettings.Online;
            if (!isOnline)
            {
                // Navigation is handed to the dialog as an action instead of happening here.
                ShowGoOnlineDialog(() => NavigateToSupportPage());
            }
            else
            {
                NavigateToSupportPage();
            }
        }

        private void OnNavigatedTo(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Saved scroll state is applied only when the page returns from tombstoning.
            if (aboutPage.ComingBackFromTombstoning)
            {
                aboutPage.PageScrollableContainer.LoadStateFrom(aboutPage.PageState);
            }
        }

        private void OnNavigatedFrom(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            aboutPage.PageScrollableContainer.SaveStateTo(aboutPage.PageState);
        } 

        private void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            aboutPage.PageScrollableContainer.Orientation = e.Orientation;
        }

        /// <summary>
        /// The app version comes from ApplicationService and the map version from its runtime.
        /// </summary>
        private void SetVersionTexts()
        {

            string textVersion = ApplicationService.GetCurrentVersionNumber();                 
            string mapVersion = ApplicationService.NmaaRuntime.MapVersion;

            aboutPage.SetVersionText(textVersion);
            aboutPage.SetMapVersionText(mapVersion);
        }

        private void NavigateToSupportPage()
        {
            Uri uri = new Uri("http://support.example/help/wp8/drive", UriKind.Absolute);
            FwUtils.OpenExternalLink(uri);
        }

        private void ShowGoOnlineDialog(Action action)
        {
            aboutPage.ShowGoOnlineDialog(action);
        }
    }
}
