/*
 * A user control whose click handler moves the app's root frame to the package list page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
namespace NextGenTV
{
    public partial class ShopHomePage : UserControl {
        public ShopHomePage() {
            InitializeComponent();
        }
        void OnBrowsePremiumPackages(Object sender,RoutedEventArgs e)        
        {
            // The root visual must be a PhoneApplicationFrame, since the as cast yields null
            // otherwise.
            PhoneApplicationFrame frame= Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri("/PackageList.xaml", UriKind.Relative));
        }
    }
}
