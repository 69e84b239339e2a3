using Microsoft.Phone.Controls;

namespace Tests.UmbrellaPhone.Pages
{
    /// <summary>A page of the navigation tests' app.</summary>
    public partial class PlayerPage : PhoneApplicationPage
    {
        public PlayerPage()
        {
            InitializeComponent();
        }
    }
}
