/*
 * Lets the user pick metric, imperial UK or imperial US units. On arrival it marks the stored unit
 * and enables or disables the imperial US item according to whether the current navigation voice
 * supports it. A click writes the unit to app settings. If the setting reads back as written it
 * pops to the first page; otherwise the page's selection is reset to the stored unit.
 */
using System.Windows;
using System.Windows.Navigation;
using Drive.Common.Assets.i18n;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Presenters.Pages.Interfaces;
using Drive.Services.Interfaces;
using Drive.Utils;

namespace Drive.Presenters.Pages
{    
    public class UnitsSettingsPagePresenter : ApplicationPagePresenter, IUnitsSettingsPagePresenter
    {
        IUnitsSettingsPage unitsSettingsPage;
        IAppSettingsService appSettings;
        

        public override void Setup(FrameworkExtensions.IPage page)
        {
            unitsSettingsPage = (IUnitsSettingsPage)page;
            appSettings = ApplicationContext.Services.AppSettings;

            unitsSettingsPage.NavigatedTo += OnNavigatedTo;
            unitsSettingsPage.MetricClicked += OnMetricClicked;
            unitsSettingsPage.ImpUkClicked += OnImpUkClicked;
            unitsSettingsPage.ImpUsClicked += OnImpUsClicked;
        }

        /// <summary>
        /// Looks up the voice by the id stored in guidance settings and asks VoiceHelper whether
        /// that voice supports imperial US; the lookup result is passed on as is, null included.
        /// </summary>
        private bool IsImpUsSupportedForCurrentVoice()
        {            
            IGuidanceSettingsService guidanceSettingsService = ApplicationContext.Services.GuidanceSettings;
            IVoiceService voiceService = ApplicationContext.Services.Voice;

            int currentNavigationVoiceID = guidanceSettingsService.NavigationVoice;
            Nokia.NMAA.IVoice currentNavigationVoice = voiceService.GetVoiceById(currentNavigationVoiceID);
            var isImpUsSupported = VoiceHelper.SupportsImpUS(currentNavigationVoice);
            return isImpUsSupported;
        }

        private void UpdateImpUsItem()
        {
            var isImpUsSupported = IsImpUsSupportedForCurrentVoice();
            // An unsupported voice gets an alternative status text, passed to the page together
            // with the false flag.
            var statusText = isImpUsSupported ? StringResources.wp7_drive_units_imperial_us_subitem : StringResources.wp7_drive_mycommute_settings_wrongsim_item;               
            
            unitsSettingsPage.UpdateImpUsItem(isImpUsSupported, statusText);
        }

        /// <summary>
        /// Read-back check: navigation happens only when the stored unit equals the requested one.
        /// Otherwise the selection is set back to whatever was stored, so the page shows only a
        /// unit that was kept.
        /// </summary>
        private void SetUnitSystemAndGoToMap(UnitSystem unit)
        {
            appSettings.Unit = unit;
            if (appSettings.Unit == unit)
            {
                NavigationHelper.PopToFirstPage();
            }
            else
            {
                unitsSettingsPage.SetCurrentValue(appSettings.Unit);
            }
        }

        private void OnMetricClicked(object sender, RoutedEventArgs e)
        {
            SetUnitSystemAndGoToMap(UnitSystem.Metric);
        }

        private void OnImpUkClicked(object sender, RoutedEventArgs e)
        {
            SetUnitSystemAndGoToMap(UnitSystem.ImperialUK);
        }

        private void OnImpUsClicked(object sender, RoutedEventArgs e)
        {
            SetUnitSystemAndGoToMap(UnitSystem.ImperialUS);
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            unitsSettingsPage.SetCurrentValue(appSettings.Unit);

            UpdateImpUsItem();
        }
    }
}
