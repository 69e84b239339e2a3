/*
 * Full-screen alert page that empties the navigation back stack once loaded, so no earlier page
 * remains to go back to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;

namespace NextGenTV
{
    public partial class BlockingFullScreenAlert : PhoneApplicationPage
    {

        public BlockingFullScreenAlert()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(this.ClearNavigationStack);
        }

        private void ClearNavigationStack(object sender, RoutedEventArgs e)
        {
            // Removes one entry per pass until CanGoBack turns false.
            while (NavigationService.CanGoBack)
            {
                NavigationService.RemoveBackEntry();                
            }
        }
    }
}
