/*
 * Shows a promotion screen and removes the previous page from the back stack on arrival, so Back
 * cannot return to it; each of its three handlers ends by navigating to the main page, and Proceed
 * first opens an external offer link.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Windows.System;

namespace BrideZo.Views.General {
    public partial class PromotionPage : PhoneApplicationPage {
        public PromotionPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo( NavigationEventArgs e )
        {
            base.OnNavigatedTo(e);

            //Remove backstack
            NavigationService.RemoveBackEntry();
        }

        private void Rectangle_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        private async void Proceed_Click(object sender, RoutedEventArgs e) 
        {
            // The offer link opens outside the app through the system launcher, and the await
            // holds the navigation to the main page until that launch call completes.
            await Launcher.LaunchUriAsync(new Uri("http://www.promo.example/offer"));
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }
    }
}
