using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace Nokia.Beamer.BeamingApplication
{
    /// <summary>
    /// ZXing license page
    /// </summary>
    public partial class ZXIngLicense : PhoneApplicationPage
    {
        /// <summary>
        /// Initializes a new instance of the ZXIngLicense class.
        /// </summary>
        public ZXIngLicense()
        {
            // Static page showing the ZXing licence text from its XAML.
            InitializeComponent();
        }
    }
}
