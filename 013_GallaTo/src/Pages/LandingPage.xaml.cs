using Microsoft.Phone.Controls;

namespace GallaTo.Pages
{
    /// <summary>
    /// The first-time page that the entry page routes a fresh login to (PageUri.LandingPage), in its plainest form.
    /// </summary>
    public partial class LandingPage : PhoneApplicationPage
    {
        public LandingPage()
        {
            InitializeComponent();
        }
    }
}
