using System;
using System.Windows;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The dashboard's detail view: distances and times of the drive, and the counters.
    /// </summary>
    public interface IAdvancedDashboard
    {
        event EventHandler ItemSelected;
        event EventHandler OnBackgroundTap;
        event EventHandler OnCounterResetButtonClick;
        Drive.Entities.GenericMeasure DistanceToDestination { get; set; }
        Drive.Entities.GenericMeasure ElapsedDistance { get; set; }
        Drive.Entities.GenericMeasure TimeToDestination { get; set; }
        Drive.Entities.GenericMeasure TimeOfArrival { get; set; }
        void Show();
        void Close();
        bool IsOpen();
        void SetMode(AdvanceDashboardModes mode, Drive.Presenters.Controls.Interfaces.DashboardMeasureTypes value);
        void SetResetButtonEnabled(bool enabled);
    }
}
