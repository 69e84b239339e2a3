using Microsoft.Phone.Maps.Controls;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Telnezo.Pages
{
    /// <summary>
    /// This class is used to contain data about each of the cut points on the timeline in the MovieDetailPage
    /// </summary>

    public class VisualCutPoint
    {
        #region Public Properties
        /// <summary>
        /// Holds one cut point's proportional position on the timeline, paired with the rectangle
        /// that draws it.
        /// </summary>
        public Common.Model.EditCutPointProportionalPosition EditCutPointPP { get; set; }
        public Rectangle ColorRectangle { get; set; }
        #endregion
    }

   
}
