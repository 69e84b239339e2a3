using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Nokia.CreativeStudio.L10n.Resx;

namespace Nokia.CreativeStudio.Views
{
    /// <summary>
    /// The about page: the app's name and its version from the app manifest.
    /// </summary>
    public partial class AboutPage : PhoneApplicationPage
    {
        public AboutPage()
        {
            InitializeComponent();

            TitleText.Text = AppResources.NLNokiaCreativeStudioAboutTitleText;
            AppNameText.Text = AppResources.NLNokiaCreativeStudioAboutAppNameText;
            VersionText.Text = XDocument.Load("WMAppManifest.xml").Root.Element("App").Attribute("Version").Value;
        }
    }
}
