/*
 * A user control, not a full page, that loads its XAML and turns on the press tilt animation for
 * hub tiles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Shell;
using dorledex.CustomControls;
using Microsoft.Phone.Controls;

namespace NextGenTV
{
    public partial class MoviesHomePage : UserControl
    {
        /// <summary>
        /// TiltableItems is a static list, so adding the tile type here makes it tiltable across
        /// the app, not only inside this control.
        /// </summary>
        public MoviesHomePage()
        {
            // Required to initialize variables
            InitializeComponent();

            // Add tilt effect
            TiltEffect.TiltableItems.Add(typeof(ElranexHubTile));

        }

    }


}
