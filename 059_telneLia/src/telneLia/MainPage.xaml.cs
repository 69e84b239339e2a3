using System.Windows;
using Microsoft.Phone.Controls;

namespace telneLia
{
    /// <summary>
    /// The app's one page: the wrapper control with its views, and the side menus over it.
    /// </summary>
    public partial class MainPage : PhoneApplicationPage
    {
        // Seconds that the login views take to slide in or out.
        public const double MEDIUM_ANIMATION = 0.3;

        public MainPage()
        {
            ((App)Application.Current).theMainPage = this;
            InitializeComponent();
        }

        public void ShowRightNav()
        {
            rightNav.buildUIListOfLinks();
            rightNav.Visibility = Visibility.Visible;
        }

        public void HideRightNav()
        {
            rightNav.Visibility = Visibility.Collapsed;
        }

        public void HideLeftNav()
        {
            leftNav.Visibility = Visibility.Collapsed;
        }
    }
}
