using System;
using System.Windows;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The app's map control: the engine's map and the controls over it.
    /// </summary>
    public interface IRichMap
    {
        FrameworkElement RawMapControl { get; }
        Size Viewport { get; }
        void SetViewport(Rect visibleViewport, Size mapSize, bool animate, double animationDuration);
        void SetMapControlsVisibility(bool visible);
        event EventHandler<Drive.Controls.PickFromMapEventArgs> MapHold;
        /// <summary>The map's centre, tilt (degrees) and heading (degrees clockwise from north).</summary>
        Nokia.NMAA.IGeoCoordinates Center { get; set; }
        double ZoomLevel { get; set; }
        double Pitch { get; set; }
        double Heading { get; set; }
        /// <summary>The routes drawn on the map.</summary>
        System.Collections.Generic.IList<Nokia.NMAA.IRoute> Routes { get; }
        /// <summary>Marks the picked place (null: none).</summary>
        void ShowPickedPoint(Nokia.NMAA.IGeoCoordinates position);
    }
}
