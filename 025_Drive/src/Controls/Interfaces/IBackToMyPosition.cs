using System;
using System.Windows;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The button that points to the phone's position when the map is moved away from it.
    /// </summary>
    public interface IBackToMyPosition
    {
        event EventHandler<System.Windows.Input.GestureEventArgs> Tap;
        bool IsDayMode { get; set; }
        bool IsLocationEnabled { get; set; }
        bool HasGps { get; set; }
        double Angle { get; set; }
        string Distance { get; set; }
        string Unit { get; set; }
        void SlideIn(double duration);
        void SlideOut(double duration);
    }
}
