using Microsoft.Phone.Controls;

namespace BrideZo
{
    /// <summary>
    /// The home page that the interests and stores pages go to; the part holds no home page of its own, so this is the
    /// plainest one.
    /// </summary>
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
