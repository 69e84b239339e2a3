using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace Nokia.Beamer.BeamingApplication
{
    /// <summary>
    /// Silverlight Toolkit license page
    /// </summary>
    public partial class SLToolKitLicense : PhoneApplicationPage
    {
        /// <summary>
        /// Initializes a new instance of the SLToolKitLicense class.
        /// </summary>
        public SLToolKitLicense()
        {
            // Static page showing the Silverlight Toolkit licence text from its XAML.
            InitializeComponent();
        }
    }
}
