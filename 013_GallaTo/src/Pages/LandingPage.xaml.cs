using System.Windows.Navigation;
using Alrovia.Service.User;
using Microsoft.Phone.Controls;

namespace GallaTo.Pages
{
    /// <summary>
    /// The first-time page that the entry page routes a fresh login to (PageUri.LandingPage), in its plainest form.
    /// Showing it stores that the fresh login was seen, so the next start runs the entry command.
    /// </summary>
    public partial class LandingPage : PhoneApplicationPage
    {
        public LandingPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            User.Current.IsFreshLogin = false;
        }
    }
}
