using Microsoft.Phone.Controls;

namespace Valraria.View.Video
{
    /// <summary>
    /// The page that ViewHandler navigates to; everything it shows is bound to its view model.
    /// </summary>
    public partial class VideoDetailsView : PhoneApplicationPage
    {
        public VideoDetailsView()
        {
            InitializeComponent();
        }
    }
}
