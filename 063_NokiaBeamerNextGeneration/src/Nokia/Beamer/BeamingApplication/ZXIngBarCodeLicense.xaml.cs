using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace Nokia.Beamer.BeamingApplication
{
    /// <summary>
    /// ZXing barcode license page
    /// </summary>
    public partial class ZXIngBarCodeLicense : PhoneApplicationPage
    {
        /// <summary>
        /// Initializes a new instance of the ZXIngBarCodeLicense class.
        /// </summary>
        public ZXIngBarCodeLicense()
        {
            // Static page showing the ZXing barcode licence text from its XAML.
            InitializeComponent();
        }
    }
}
