using Microsoft.Phone.Controls;

namespace Valraria.View.Upload
{
    /// <summary>
    /// The page that ViewHandler navigates to; everything it shows is bound to its view model.
    /// </summary>
    public partial class NewUploadPage : PhoneApplicationPage
    {
        public NewUploadPage()
        {
            InitializeComponent();
        }
    }
}
