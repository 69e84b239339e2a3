using System;
using System.Windows;
using System.Windows.Documents;
using Drive.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The map page the app drives on, with its drawer menu.
    /// </summary>
    public interface INavigationPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler MyRouteTileClick;
        event EventHandler SaveLocationTileClick;
        event EventHandler FeedbackTileClick;
        event EventHandler SignInTileClick;
        event EventHandler UpgradeTileClick;
        event EventHandler MyCarLocationTileClick;
        event EventHandler OutdoorAdsTileClick;
        NavigationDrawerMenu DrawerMenu { get; }
        Drive.Controls.Interfaces.IRichMap MapControl { get; }
        bool IsSignedIn { get; set; }
        void ShowGoOnlineDialog(string message, Action action);
        /// <summary>Shows the next maneuver, the distance to it and the time to arrival (empty texts: not driving a route).</summary>
        void ShowGuidance(string maneuver, string maneuverDistance, string arrival);
    }
}
