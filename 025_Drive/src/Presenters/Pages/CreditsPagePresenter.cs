/*
 * Keeps the credits page's scroll container in step with the page: orientation changes are copied
 * to it, its state is loaded from the page state on every navigation to the page, and it is saved
 * on leaving unless the user leaves by Back.
 */
using System.Net.NetworkInformation;
using Microsoft.Phone.Controls;
using Drive.Pages.Interfaces;
using Drive.Presenters.Pages.Interfaces;
using System.Windows.Navigation;
using System.Collections.Generic;
using System.Windows;

namespace Drive.Presenters.Pages
{
    public class CreditsPagePresenter : ICreditsPagePresenter
    {
        private ICreditsPage creditsPage;

        public CreditsPagePresenter(ICreditsPage page)
        {
            creditsPage = page;
            creditsPage.OrientationChanged += OnPageOrientationChanged;
            creditsPage.NavigatedTo += OnNavigatedTo;
            creditsPage.NavigatedFrom += OnNavigatedFrom;
        }

        /// <summary>
        /// Loads on every arrival, not only after tombstoning as the About presenter does.
        /// </summary>
        void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            IDictionary<string, object> pageState = creditsPage.PageState;
            creditsPage.PageScrollableContainer.LoadStateFrom(pageState);
        }


        void OnNavigatedFrom(object sender, NavigationEventArgs e)
        {
            IDictionary<string, object> pageState = creditsPage.PageState;
            // Leaving by Back removes the page from the back stack, so its scroll position is not
            // stored.
            if (e.NavigationMode != NavigationMode.Back)
            {
                creditsPage.PageScrollableContainer.SaveStateTo(pageState);
            }
        }

        private void OnPageOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            creditsPage.PageScrollableContainer.Orientation = e.Orientation;
        }
    }
}
