using System.Linq;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces.FTU;
using Drive.Utils;

namespace Drive.Presenters.Pages.FTU
{
    /// <summary>
    /// The first run's licence page: the navigation licence and the countries it covers; Continue
    /// records it as shown and goes on to the next first-run step.
    /// </summary>
    public class LicensePagePresenter : ApplicationPagePresenter
    {
        public override void Setup(IPage page)
        {
            var licensePage = (ILicensePage)page;
            licensePage.PageTitleText = StringResources.wp_drive_settings_licence_1;
            licensePage.LicenseDescriptionText = StringResources.wp_drive_settings_NavigationLicense_text_5;
            licensePage.FeatureListText = string.Join(", ", ApplicationContext.Services.LicenseService.GetLicensedCountries().ToArray());
            licensePage.GlobalNavigationInfoText = StringResources.WP_Drive_Licence_counties_Description_settings;
            licensePage.ContinueButtonClick += (s, e) =>
            {
                ApplicationContext.Services.AppSettings.FTUNavigationLicenseShown = true;
                NavigationHelper.NavigateToDefault(licensePage.Uri);
                NavigationHelper.RemoveBackEntry();
            };
        }
    }
}
