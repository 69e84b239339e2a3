/*
 * Code-behind for a user control whose only behavior is a button handler that opens the
 * MarketingGuide page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using GoogleAnalytics;
using Microsoft.Phone.Controls;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Shell;
using dorledex;
using dorledex.CustomControls;

namespace NextGenTV
{
    public partial class MarketingHomePage : UserControl
    {
        public MarketingHomePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Navigates through the application's root frame because a UserControl has no page
        /// NavigationService of its own.
        /// </summary>
        private void OnMoreBtnClick(object sender, RoutedEventArgs e)
        {
            // -- go to marketing picks Modal
            (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/MarketingGuide.xaml", UriKind.Relative));
        }
    }
}
