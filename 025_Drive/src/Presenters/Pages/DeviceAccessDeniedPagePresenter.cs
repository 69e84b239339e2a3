using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// The page the licence gate ends on: tells that navigation is not licensed on this device.
    /// </summary>
    public class DeviceAccessDeniedPagePresenter : ApplicationPagePresenter
    {
        public override void Setup(IPage page)
        {
            var deniedPage = (IDeviceAccessDeniedPage)page;
            deniedPage.SetMessageText(StringResources.wp_drive_licence_error_3);
            deniedPage.SetUpgradeButtonVisibility(false);
        }
    }
}
