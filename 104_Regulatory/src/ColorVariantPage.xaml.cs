using System;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;

namespace Regulatory
{
    /// <summary>
    /// Shows the colour variant that the phone's firmware build brought (AkMappingTable), or none.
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

            AkMapping mapping = AkMappingTable.GetColorForAkVersion(new Version(DeviceStatus.DeviceFirmwareVersion));
            VariantName.Text = mapping != null ? mapping.Name : string.Empty;
            VariantColor.Fill = mapping != null ? new SolidColorBrush(mapping.Color) : null;
        }
    }
}
