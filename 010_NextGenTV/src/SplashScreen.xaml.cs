/*
 * Splash page that empties the navigation back stack once it has loaded, so Back cannot return to
 * pages shown before it.
 */
using System.Windows;
using Microsoft.Phone.Controls;

namespace NextGenTV
{
    public partial class SplashScreen : PhoneApplicationPage
    {
        public bool IsIndeterminate { get; set; }
        public string Progress_Indicator_Text { get; set; }

        public SplashScreen()
        {
            InitializeComponent();

            base.Loaded += new RoutedEventHandler(ClearNavigationStack);
        }

        /// <summary>
        /// Removes entries one at a time until CanGoBack is false; on an empty stack the loop body
        /// never runs.
        /// </summary>
        void ClearNavigationStack(object sender, RoutedEventArgs e)
        {
            //Clear navigation stack. Back should not go)            
            while (NavigationService.CanGoBack)
            {
                NavigationService.RemoveBackEntry();
            }
        }
    }
}
