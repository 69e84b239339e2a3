using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.FrameworkExtensions;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using System;
using System.Device.Location;
using System.Windows.Threading;

namespace Drive.Presenters.Controls.Interfaces
{
    /// <summary>
    /// The object AdvancedDashboardPresenter as its callers see it.
    /// </summary>
    public interface IAdvancedDashboardPresenter
    {
        event EventHandler ValuesReset;
        void Show(AdvanceDashboardModes mode = AdvanceDashboardModes.Reset);
        void Close();
        bool IsOpen();
        void Terminate();
    }
}
