using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace Nokia.Beamer.BeamingApplication
{
    /// <summary>
    /// SimpleJson license page
    /// </summary>
    public partial class SimpleJsonLicense : PhoneApplicationPage
    {
        /// <summary>
        /// Initializes a new instance of the SimpleJsonLicense class.
        /// </summary>
        public SimpleJsonLicense()
        {
            // Static page showing the SimpleJson licence text from its XAML.
            InitializeComponent();
        }
    }
}
