/*
 * Runs a dashboard overlay that works in one of several modes: speed limit, distance, time,
 * counter reset or map orientation. Show records the mode, fills the view from the guidance and
 * map settings, opens the control, then subscribes to control, position and speed-level events and
 * starts the speed-level observer; Close undoes this, so handlers stay attached only while the
 * dashboard is open. Picking an item writes the matching settings and checks them by reading them
 * back. A successful write, a background tap or a reset restarts a 500 ms timer that closes the
 * dashboard; a failed write re-reads the settings 250 ms later to correct the view. Position
 * updates refresh the live values, and a speed-level change closes the dashboard at once.
 */
using System;
using System.Device.Location;
using System.Windows.Threading;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.FrameworkExtensions;
using Drive.Presenters.Controls.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;

namespace Drive.Presenters.Controls
{
    public class AdvancedDashboardPresenter : IAdvancedDashboardPresenter
    {
        /// <summary>
        /// Delay between the last user interaction and the automatic close.
        /// </summary>
        private const int QUICK_CLOSE_TIMEOUT_MILLISECONDS = 500;

        /// <summary>
        /// Raised when the counter reset button is pressed, before the values are refreshed, so the
        /// refresh reads whatever listeners have changed.
        /// </summary>
        public event EventHandler ValuesReset;

        private readonly IAdvancedDashboard advancedDashboard;
        private readonly IGuidanceService guidance;
        private readonly IPositioningService positioning;
        private readonly IGuidanceSettingsService guidanceSettings;
        private readonly IAppSettingsService appSettings;
        private readonly IMapSettingsService mapSettings;
        private readonly ISpeedLevelService speedLevelObserver;
        /// <summary>
        /// A single timer reused for every close request; restarting it postpones the close rather
        /// than queuing a second one.
        /// </summary>
        private readonly DispatcherTimer closeTimer;

        /// <summary>
        /// Fixed by Show until the next Show; SaveValue, RefreshValues and ResetViewValues all
        /// branch on it.
        /// </summary>
        private AdvanceDashboardModes currentMode;

        /// <summary>
        /// All services are read from ApplicationContext here; the timer is created but not started
        /// until the first interaction.
        /// </summary>
        public AdvancedDashboardPresenter(IAdvancedDashboard control)
        {
            advancedDashboard = control;

            guidance = ApplicationContext.Services.Guidance;
            guidanceSettings = ApplicationContext.Services.GuidanceSettings;
            appSettings = ApplicationContext.Services.AppSettings;
            mapSettings = ApplicationContext.Services.MapSettings;
            speedLevelObserver = ApplicationContext.Services.SpeedLevelObserver;
            positioning = ApplicationContext.Services.Positioning;

            closeTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(QUICK_CLOSE_TIMEOUT_MILLISECONDS) };
            closeTimer.Tick += OnCloseTimerTick;
        }

        /// <summary>
        /// Calling Show while the dashboard is open does nothing, so the mode cannot change until
        /// it has been closed.
        /// </summary>
        public void Show(AdvanceDashboardModes mode = AdvanceDashboardModes.Reset)
        {
            if (IsOpen())
            {
                return;
            }

            currentMode = mode;
            // Values are filled in before the control is shown, so it opens with current data and
            // the selected item already set.
            ResetViewValues();

            advancedDashboard.Show();
            SubscribeToEvents();
            speedLevelObserver.Start();
        }

        /// <summary>
        /// Does nothing when already closed. A close timer that is still pending is not stopped
        /// here; its later tick calls Close again, which then returns without effect.
        /// </summary>
        public void Close()
        {
            if (IsOpen())
            {
                advancedDashboard.Close();
                speedLevelObserver.Stop();
                UnsubscribeFromEvents();
            }
        }

        public bool IsOpen()
        {
            return advancedDashboard.IsOpen();
        }

        /// <summary>
        /// Unlike Close, this detaches events and stops the observer without closing the control
        /// and regardless of whether it is open.
        /// </summary>
        public void Terminate()
        {
            speedLevelObserver.Stop();
            UnsubscribeFromEvents();
        }

        private bool IsSpeedLimit()
        {
            return currentMode == AdvanceDashboardModes.SpeedLimit;
        }

        private bool IsDistance()
        {
            return currentMode == AdvanceDashboardModes.Distance;
        }

        private bool IsTime()
        {
            return currentMode == AdvanceDashboardModes.Time;
        }

        private bool IsReset()
        {
            return currentMode == AdvanceDashboardModes.Reset;
        }

        private bool IsMapOrientation()
        {
            return currentMode == AdvanceDashboardModes.MapOrientation;
        }

        private void SubscribeToEvents()
        {
            // Removing first makes the method idempotent: removing a handler that is not attached
            // is a no-op in C#, so repeated calls never attach a handler twice.
            UnsubscribeFromEvents();
            advancedDashboard.OnCounterResetButtonClick += OnCounterResetButtonClick;
            advancedDashboard.ItemSelected += OnItemSelected;
            advancedDashboard.OnBackgroundTap += OnBackgroundTapped;
            positioning.PositionChanged += OnPositionChanged;
            speedLevelObserver.SpeedLevelChanged += OnSpeedLevelChanged;
        }

        private void UnsubscribeFromEvents()
        {
            advancedDashboard.OnCounterResetButtonClick -= OnCounterResetButtonClick;
            advancedDashboard.ItemSelected -= OnItemSelected;
            advancedDashboard.OnBackgroundTap -= OnBackgroundTapped;
            positioning.PositionChanged -= OnPositionChanged;
            speedLevelObserver.SpeedLevelChanged -= OnSpeedLevelChanged;
        }

        /// <summary>
        /// Stop followed by Start restarts the interval from zero, so every interaction gives the
        /// user a full 500 ms again.
        /// </summary>
        private void RestartCloseTimer()
        {
            closeTimer.Stop();
            closeTimer.Start();
        }

        /// <summary>
        /// Returns true when no change was needed or when the setting reads back as written; a
        /// read-back that differs signals that the setting refused the value. In Reset mode nothing
        /// is written and the result is true.
        /// </summary>
        private bool SaveValue(DashboardMeasureTypes measureType)
        {
            bool operationOk = true;

            if (IsSpeedLimit())
            {
                operationOk = SetSpeedLimitValue(measureType);
            }
            else if (IsDistance())
            {
                // Writes only when the value differs, which avoids needless setter calls and
                // leaves operationOk true.
                if (guidanceSettings.DistanceDashboardMeasure != measureType)
                {
                    guidanceSettings.DistanceDashboardMeasure = measureType;
                    operationOk = (guidanceSettings.DistanceDashboardMeasure == measureType);
                }
            }
            else if (IsTime())
            {
                if (guidanceSettings.TimeDashboardMeasure != measureType)
                {
                    guidanceSettings.TimeDashboardMeasure = measureType;
                    operationOk = (guidanceSettings.TimeDashboardMeasure == measureType);
                }
            }
            else if (IsMapOrientation())
            {
                operationOk = SetMapOrientationValue(measureType);
            }
            
            return operationOk;
        }

        /// <summary>
        /// Maps the selected item onto two flags: SpeedLimitEnabled turns the warner and audio on,
        /// SpeedLimitEnabledNoAudio turns the warner on and audio off, and SpeedLimitDisabled or
        /// any other value turns the warner off while keeping the current audio flag. For example,
        /// with audio on and Disabled chosen, the warner becomes false and the audio flag stays
        /// true, so only one setting is written.
        /// </summary>
        private bool SetSpeedLimitValue(DashboardMeasureTypes measureType)
        {
            bool speedWarnerEnabled = false;
            bool speedWarnerAudioEnabled = false;

            switch (measureType)
            {
                case DashboardMeasureTypes.SpeedLimitEnabled:
                    speedWarnerEnabled = true;
                    speedWarnerAudioEnabled = true;
                    break;
                case DashboardMeasureTypes.SpeedLimitEnabledNoAudio:
                    speedWarnerEnabled = true;
                    break;
                case DashboardMeasureTypes.SpeedLimitDisabled:
                default:
                    speedWarnerAudioEnabled = guidanceSettings.SpeedWarnerAudioEnabled;
                    break;
            }

            bool operationOk = true; 

            if (!guidanceSettings.SpeedWarnerEnabled.Equals(speedWarnerEnabled) && operationOk)
            {
                guidanceSettings.SpeedWarnerEnabled = speedWarnerEnabled;
                operationOk = (guidanceSettings.SpeedWarnerEnabled == speedWarnerEnabled);
            }

            // Skipped when the warner write failed, so a partial change stops at the first setting
            // that does not stick.
            if (!guidanceSettings.SpeedWarnerAudioEnabled.Equals(speedWarnerAudioEnabled) && operationOk)
            {
                guidanceSettings.SpeedWarnerAudioEnabled = speedWarnerAudioEnabled;
                operationOk = (guidanceSettings.SpeedWarnerAudioEnabled == speedWarnerAudioEnabled);
            }
            
            return operationOk;
        }

        /// <summary>
        /// Maps the selected item onto the map flags: TrackUp3D gives north-up off and 3D on,
        /// TrackUp2D gives both off, and NorthUp2D or any other value gives north-up on and 3D off.
        /// Each flag is written only when it changes, and the 3D write is skipped if the north-up
        /// write did not stick.
        /// </summary>
        private bool SetMapOrientationValue(DashboardMeasureTypes measureType)
        {
            bool northUpEnabled = false;
            bool perspective3dEnabled = false;

            switch (measureType)
            {
                case DashboardMeasureTypes.TrackUp3D:
                    perspective3dEnabled = true;
                    break;
                case DashboardMeasureTypes.TrackUp2D:
                    break;
                case DashboardMeasureTypes.NorthUp2D:
                default:
                    northUpEnabled = true;
                    break;
            }
            
            bool operationOk = true;
            if (!guidanceSettings.NorthUpTracking.Equals(northUpEnabled) && operationOk)
            {
                guidanceSettings.NorthUpTracking = northUpEnabled;
                operationOk = (guidanceSettings.NorthUpTracking == northUpEnabled);    
            }

            if (!mapSettings.Perspective3D.Equals(perspective3dEnabled) && operationOk)
            {
                mapSettings.Perspective3D = perspective3dEnabled;
                operationOk = (mapSettings.Perspective3D == perspective3dEnabled);
            }
            return operationOk;
        }

        /// <summary>
        /// Refreshes the displayed values, then marks the item that matches the stored settings.
        /// Reset mode reaches the final branch and passes SpeedLimitEnabled.
        /// </summary>
        private void ResetViewValues()
        {
            RefreshValues();

            DashboardMeasureTypes value = IsSpeedLimit() ? SpeedLimitMeasure()
                                          : IsDistance() ? guidanceSettings.DistanceDashboardMeasure
                                          : IsTime() ? guidanceSettings.TimeDashboardMeasure 
                                          : IsMapOrientation() ? MapOrientationMeasure()
                                          : DashboardMeasureTypes.SpeedLimitEnabled;
            advancedDashboard.SetMode(currentMode, value);
        }

        /// <summary>
        /// Inverse of SetSpeedLimitValue: when the warner is off the result is SpeedLimitDisabled
        /// whatever the audio flag says.
        /// </summary>
        private DashboardMeasureTypes SpeedLimitMeasure()
        {
            if (guidanceSettings.SpeedWarnerEnabled)
            {
                if (!guidanceSettings.SpeedWarnerAudioEnabled)
                {
                    return DashboardMeasureTypes.SpeedLimitEnabledNoAudio;
                }
                else
                {
                    return DashboardMeasureTypes.SpeedLimitEnabled;
                }
            }
            else
            {
                return DashboardMeasureTypes.SpeedLimitDisabled;
            }
        }

        /// <summary>
        /// Perspective3D takes precedence: with 3D on the result is TrackUp3D even if north-up
        /// tracking is also set; otherwise the north-up flag decides between TrackUp2D and
        /// NorthUp2D.
        /// </summary>
        private DashboardMeasureTypes MapOrientationMeasure()
        {
            var northUp = guidanceSettings.NorthUpTracking;
            var perspective3D = mapSettings.Perspective3D;

            DashboardMeasureTypes measureType;
            if (perspective3D)
            {
                measureType = DashboardMeasureTypes.TrackUp3D;
            }
            else if (!northUp)
            {
                measureType = DashboardMeasureTypes.TrackUp2D;
            }
            else
            {
                measureType = DashboardMeasureTypes.NorthUp2D;
            }
            return measureType;
        }

        /// <summary>
        /// Only the distance, time and reset modes have live values; in speed limit and map
        /// orientation modes this does nothing.
        /// </summary>
        private void RefreshValues()
        {
            if (IsDistance())
            {
                // Distance page
                advancedDashboard.DistanceToDestination = MeasureHelper.GetReadableDistanceToDestination(guidance.DestinationDistance, appSettings.Unit);
                advancedDashboard.ElapsedDistance = MeasureHelper.GetReadableElapsedDistance(guidance.ElapsedDistance, appSettings.Unit);
            }
            else if (IsTime())
            {
                // Time page
                var timeOfArrivel = (int) (guidance.TimeToArrival + guidance.Delay);

                advancedDashboard.TimeToDestination = MeasureHelper.GetReadableTimeToDestination(timeOfArrivel);
                advancedDashboard.TimeOfArrival = MeasureHelper.GetReadableTimeOfArrival(timeOfArrivel, true);
            }
            else if (IsReset())
            {
                // Re-enables the reset button on every refresh in Reset mode, so a position update
                // after a reset enables it again.
                advancedDashboard.SetResetButtonEnabled(true);
            }
        }

        /// <summary>
        /// Order matters: listeners reset their counters first, then the refresh shows the new
        /// values, then the button is disabled and the close countdown starts.
        /// </summary>
        private void OnCounterResetButtonClick(object sender, EventArgs e)
        {
            if (ValuesReset != null)
            {
                ValuesReset(this, new EventArgs());
            }

            RefreshValues();
            advancedDashboard.SetResetButtonEnabled(false);
            RestartCloseTimer();
        }

        private void OnItemSelected(object sender, EventArgs e)
        {
            // The sender must be a DashbordSelectionListItem; any other sender makes this cast
            // throw.
            DashbordSelectionListItem dashboardItem = (DashbordSelectionListItem)sender;
            bool saveStatus = SaveValue(dashboardItem.MeasureType);
            if (saveStatus)
            {
                RestartCloseTimer();
            }
            else
            {
                // After a failed save the timer is not restarted, so the dashboard stays open, and
                // 250 ms later the view is re-read from the settings so the stored choice replaces
                // the tapped one.
                int deferMilliseconds = 250;
                Deferred.Execute(ResetViewValues, deferMilliseconds);
            }
        }

        private void OnBackgroundTapped(object sender, EventArgs e)
        {
            RestartCloseTimer();
        }

        /// <summary>
        /// Keeps distance and time values current while the dashboard is open.
        /// </summary>
        private void OnPositionChanged(object sender, EventArgs<GeoCoordinate> e)
        {
            RefreshValues();
        }

        /// <summary>
        /// Closes immediately without waiting for the timer.
        /// </summary>
        private void OnSpeedLevelChanged(object sender, EventArgs e)
        {
            Close();
        }

        private void OnCloseTimerTick(object sender, EventArgs e)
        {
            // Stopping inside the tick makes the timer fire once per restart instead of repeating
            // every 500 ms.
            if (closeTimer.IsEnabled)
            {
                closeTimer.Stop();
                Close();
            }
        }
    }
}
