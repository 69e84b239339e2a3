/*
 * License page that implements ILicensePage with write-only text properties and a continue-click
 * event, each forwarding directly to a named XAML control, so the caller fills in the texts and
 * reacts to the button without touching the controls.
 */
using System.Windows;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces.FTU;
using Microsoft.Phone.Controls;

namespace Drive.Pages.FTU
{
    /// <summary>
    /// License agreement page.
    /// </summary>
    public partial class LicensePage : ApplicationPage, ILicensePage
    {
        public string PageTitleText { set { PageTitle.Text = value; } }

        public string LicenseDescriptionText { set { LisenseDescription.Text = value; } }

        public string FeatureListText { set { FeatureList.Text = value; } }

        public string GlobalNavigationInfoText { set { GlobalNavigationInfo.Text = value; } }

        public event RoutedEventHandler ContinueButtonClick
        {
            add { this.ContinueButton.Click += value; }
            remove { this.ContinueButton.Click -= value; }
        }

        public LicensePage()
        {
            InitializeComponent();
        }
    }
}
