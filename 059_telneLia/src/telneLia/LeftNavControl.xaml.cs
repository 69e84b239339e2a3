/*
 * A left navigation panel whose click handlers reach the main page through the running App: one
 * recolors the main page and this panel with fixed opaque colors, the other asks the main page to
 * hide this panel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using telneLia;

namespace telneLia
{
    public partial class LeftNavControl : UserControl
    {
        public LeftNavControl()
        {
            InitializeComponent();
        }

        private void ChangeMainPgBackground_Click(object sender, RoutedEventArgs e)
        {
            // The cast requires the running application to be App, and theMainPage must already be
            // set, or these handlers throw.
            App curApp = (App)App.Current;
            curApp.theMainPage.LayoutRoot.Background = new SolidColorBrush(Color.FromArgb(255, 10, 10, 255));
            LayoutRoot.Background = new SolidColorBrush(Color.FromArgb(255, 110, 10, 20));
        }

        private void HideLeftNavBtn_Click(object sender, RoutedEventArgs e)
        {
            App curApp = (App)App.Current;
            curApp.theMainPage.HideLeftNav();
        }
    }
}
