using System;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace Regulatory
{
    /// <summary>
    /// Shows the colour variant that the phone's OS build brought (AkMappingTable), or none.
    /// </summary>
    public partial class ColorVariantPage : PhoneApplicationPage
    {
        public ColorVariantPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            App.CurrentScreen = "ColorVariantPage";

            AkMapping mapping = AkMappingTable.GetColorForAkVersion(Environment.OSVersion.Version);
            VariantName.Text = mapping != null ? mapping.Name : string.Empty;
            VariantColor.Fill = mapping != null ? new SolidColorBrush(mapping.Color) : null;
        }
    }
}
