/*
 * Shows the terms-and-privacy intro page, filling three text blocks from one localized string
 * split at its {0} and {1} placeholders, and offers links to the detail page. The detail links
 * navigate only when a network is available, passing ToU or PP as the query key the detail page
 * reads; otherwise a connection error box is shown.
 */
using System;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows;
using Microsoft.Phone.Info;

namespace Nokia.FUE.Pages
{
    public partial class ToUPPPage : BasePage
    {
        public ToUPPPage()
        {
            InitializeComponent();

            object physicalScreenResolution;
            bool res = DeviceExtendedProperties.TryGetValue(
                    "PhysicalScreenResolution", out physicalScreenResolution);

            if (res)
            {
                // On a 1080x1920 screen the title and body text shrink to 80%.
                if ((Size)physicalScreenResolution == new Size(1080, 1920))
                {
                    PageTitle.FontSize *= 0.8;
                    RichTextContent.FontSize *= 0.8;
                }
            }

            Loaded += this.ToUPPPage_Loaded;
        }

        private void ToUPPPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.CreateTexts();
            LayoutRoot.Visibility = Visibility.Visible;
            this.ShowAppBar(null);
        }

        private void CreateTexts()
        {
            string resource = Nokia.FUELib.L10n.Resx.AppResources.NwwpFUENokiaRespectsText;
            // The pattern matches the literal text {0}; the resource must contain {0} and then
            // {1}, or the indexing below throws.
            string[] splitText = Regex.Split(resource, "\\{0}");

            RespectsText.Text = splitText[0];

            // Example: "A {0} B {1} C" gives "A ", " B " and " C" as the three texts.
            string[] splitText2 = Regex.Split(splitText[1], "\\{1}");

            AndText.Text = splitText2[0];
            EndText.Text = splitText2[1];
        }

        private void ToUDetail_Click(object sender, RoutedEventArgs e)
        {
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                HideAppBar(
                    (s, a) =>
                    {
                        // The navigation runs in the HideAppBar callback, after the app bar has
                        // finished hiding.
                        NavigationService.Navigate(new Uri("/FUELib;component/Pages/TouPPDetailPage.xaml?ToU", UriKind.Relative));
                    });
            }
            else
            {
                ShowConnectionErrorMessageBox();
            }
        }

        private void PPDetail_Click(object sender, RoutedEventArgs e)
        {
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                HideAppBar(
                    (s, a) =>
                    {
                        NavigationService.Navigate(new Uri("/FUELib;component/Pages/TouPPDetailPage.xaml?PP", UriKind.Relative));
                    });
            }
            else
            {
                ShowConnectionErrorMessageBox();
            }
        }

        private void ToUPPPageClose_Click(object sender, RoutedEventArgs e)
        {
            HideAppBar(
                (s, a) =>
                {
                    NavigationService.GoBack();
                });
        }
    }
}
