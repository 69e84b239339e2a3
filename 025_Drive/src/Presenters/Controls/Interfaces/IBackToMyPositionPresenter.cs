using Drive.Controls.Interfaces;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Services.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Maps.Controls;
using Nokia.NMAA;
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Input;

namespace Drive.Presenters.Controls.Interfaces
{
    /// <summary>
    /// The object BackToMyPositionPresenter as its callers see it.
    /// </summary>
    public interface IBackToMyPositionPresenter
    {
        event EventHandler<GestureEventArgs> Tap;
        void Start(IRichMapPresenter mapPresenter);
        void Stop();
        void SlideIn(double duration);
        void SlideOut(double duration);
    }
}
