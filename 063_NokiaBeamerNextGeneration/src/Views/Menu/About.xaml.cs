using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;

namespace Nokia.Beamer.NextGeneration.Views.Menu
{
    /// <summary>
    /// About page
    /// </summary>
    public partial class AboutPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        /// <summary>
        /// Initializes a new instance of the AboutPage class.
        /// Updates the version information
        /// </summary>
        public AboutPage()
        {
            InitializeComponent();
            App.SetFlowDirection(this);
            // The XAML text is used as a format string: {0} is the app version and {1} is the
            // service version.
            m_AboutVersion.Text = string.Format(m_AboutVersion.Text, App.AppVersion.ToString(), App.ServiceVersion.ToString());
        }
    }
}
