using System;
using System.Device.Location;
using System.Windows;
using Drive.Controls.Interfaces;
using Nokia.NMAA;

namespace Drive.Presenters.Controls.Interfaces
{
    /// <summary>
    /// Runs the map: its centre and tilt and the buttons over it.
    /// </summary>
    public interface IRichMapPresenter
    {
        event EventHandler<Microsoft.Phone.Maps.Controls.MapCenterChangedEventArgs> CenterChanged;
        IRichMap Map { get; }
        GeoCoordinate Center { get; set; }
        double Pitch { get; }
        bool Force2DMode { get; set; }
        Size Viewport { get; }
        Windows.Foundation.Point GeoToPixel(IGeoCoordinates coordinates);
        void SetCompassButtonEnabled(bool enabled);
        void SlideOutBackToMyPosition(double duration);
    }
}
