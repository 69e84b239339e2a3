using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.NoA;
using Drive.Pages.Debug.Interfaces;
using Drive.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Controls;
using Nokia.NMAA;
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Windows;
using DebugConfig = Drive.Utils.DebugConfig;
using NavigationMode = System.Windows.Navigation.NavigationMode;

namespace Drive.Presenters.Pages.Interfaces
{
    /// <summary>
    /// The object DebugMenuPagePresenter as its callers see it.
    /// </summary>
    public interface IDebugMenuPagePresenter
    {
        bool ShowReroutingDebugInfo { get; set; }
        bool NMAALoggingEnabled { get; set; }
        bool ShowReferencePositionIcon { get; set; }
        bool MapMatcherLogging { get; set; }
        bool PageCounterEnabled { get; set; }
        bool SimulateRemainingChargePercent { get; set; }
        bool MyRouteForceBackupCatalogEnabled { get; set; }
        void SingInOut();
        void DeleteSavedMcc();
        void DeleteAllFavorites();
        void OnOrientationChanged(OrientationChangedEventArgs e);
        void NavigateToAssemblyInfoPage();
        void NavigateToDaylightInfoPage();
        void NavigateToGPSSimulatorPage();
        void NavigateToIsolatedStorageBrowserPage();
        void DumpGuidanceRouteData();
        void NavigateToDrawerMenuAnimationOptionsPage();
    }
}
