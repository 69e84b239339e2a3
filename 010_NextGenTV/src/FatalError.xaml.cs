/*
 * Fatal error page that, once loaded, removes every navigation back entry so no earlier page can
 * be returned to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;

namespace NextGenTV
{
    public partial class FatalError : PhoneApplicationPage
    {

        public FatalError()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(this.ClearNavigationStack);                            
        }

        private void ClearNavigationStack(object sender, RoutedEventArgs e)
        {
            // Each pass removes the most recent back entry until CanGoBack reports none left.
            while (NavigationService.CanGoBack)
            {
                NavigationService.RemoveBackEntry();                
            }
        }
    }
}
