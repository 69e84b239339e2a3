using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.FrameworkExtensions;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.NMAA;
using System;
using System.Device.Location;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Threading;

namespace Drive.Presenters.Controls.Interfaces
{
    /// <summary>
    /// The object LocationBarPresenter as its callers see it.
    /// </summary>
    public interface ILocationBarPresenter
    {
        void Start();
        void Stop();
        void Terminate();
        void SetVisibility(bool visible);
    }
}
