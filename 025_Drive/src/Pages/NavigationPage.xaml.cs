using System;
using System.Windows;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Utils;

namespace Drive.Pages
{
    /// <summary>
    /// The map page the app drives on: the next maneuver, its distance and the time to arrival while
    /// a route is driven, and the drawer menu's tiles.
    /// </summary>
    public partial class NavigationPage : ApplicationPage, INavigationPage
    {
        public event EventHandler MyRouteTileClick;
        public event EventHandler SaveLocationTileClick;
        public event EventHandler FeedbackTileClick;
        public event EventHandler SignInTileClick;
        public event EventHandler UpgradeTileClick;
        public event EventHandler MyCarLocationTileClick;
        public event EventHandler OutdoorAdsTileClick;

        public NavigationPage()
        {
            InitializeComponent();
        }

        public NavigationDrawerMenu DrawerMenu { get { return Menu; } }

        public Drive.Controls.Interfaces.IRichMap MapControl { get { return Map; } }

        public bool IsSignedIn { get; set; }

        public void ShowGoOnlineDialog(string message, Action action)
        {
            CommonDialogHelper.ShowGoOnlineDialog(message, action, this);
        }

        public void ShowGuidance(string maneuver, string maneuverDistance, string arrival)
        {
            ManeuverText.Text = maneuver;
            ManeuverDistanceText.Text = maneuverDistance;
            ArrivalText.Text = arrival;
        }

        private void OnTileClick(object sender, RoutedEventArgs e)
        {
            EventHandler handler = sender == MyRouteTile ? MyRouteTileClick : sender == MyCarLocationTile ? MyCarLocationTileClick
                : sender == SaveLocationTile ? SaveLocationTileClick
                : sender == SignInTile ? SignInTileClick : sender == UpgradeTile ? UpgradeTileClick : FeedbackTileClick;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
