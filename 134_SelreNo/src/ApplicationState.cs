using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Device;
using System.Device.Location;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Tasks;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Resources;
using SelreNo.Utils;

namespace SelreNo
{
    /// <summary>
    /// Holds the app's startup state, which the app lifecycle handlers set and the first page's
    /// layout pass consumes.
    /// </summary>
    public class ApplicationState
    {
        #region Properties

        #region Application Startup

        internal static AppOpenState ApplicationStartup { get; set; }

        #endregion
        #endregion

        public ApplicationState()
        {
        }

    }
}
