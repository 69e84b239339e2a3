using Drive.Controls.Interfaces;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Presenters.Controls.Interfaces;
using Drive.Services.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Maps.Controls;
using Nokia.NMAA;
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Input;

namespace Drive.Presenters.Controls
{
    /// <summary>
    /// Presenter for the back to my position control
    /// </summary>
    public class BackToMyPositionPresenter : IBackToMyPositionPresenter
    {
        /// <summary>
        /// The interface-typed control; every indicator change goes through it.
        /// </summary>
        private IBackToMyPosition backToMyPosition;

        private IRichMapPresenter richMapPresenter;
        private IPositioningService positioning;
        private IDaylightInfoService daylightInfo;
        private IAppSettingsService appSettings;
        private IMapSettingsService mapSettings;

        /// <summary>
        /// Event raised when the control is tapped
        /// </summary>
        public event EventHandler<GestureEventArgs> Tap
        {
            add
            {
                backToMyPosition.Tap += value;
            }
            remove
            {
                backToMyPosition.Tap -= value;
            }
        }  

        /// <summary>
        /// Constructor for back to my position
        /// </summary>
        /// <param name="control">Back to my position control</param>
        public BackToMyPositionPresenter(IBackToMyPosition control)
        {
            backToMyPosition = control;
        }

        /// <summary>
        /// Start presenting, update all indicators to the current values
        /// </summary>
        /// <param name="mapPresenter">Presenter of the map the control belongs to</param>
        public void Start(IRichMapPresenter mapPresenter)
        {
            richMapPresenter = mapPresenter;

            // Services are read at Start, not in the constructor, so the presenter can be built
            // before they exist.
            positioning = ApplicationContext.Services.Positioning;
            daylightInfo = ApplicationContext.Services.DaylightInfo;
            appSettings = ApplicationContext.Services.AppSettings;
            mapSettings = ApplicationContext.Services.MapSettings;

            backToMyPosition.IsLocationEnabled = appSettings.LocationEnabled;
            backToMyPosition.IsDayMode = mapSettings.DayMode;
            // GPS is shown only when it is ready and a fix exists; ready without a position counts
            // as no GPS.
            backToMyPosition.HasGps = positioning.GpsReady && positioning.Position != null;

            UpdateValues();
            SubscribleToEvents();
        }

        /// <summary>
        /// Stop presenting, things like event subscriptions should be here
        /// </summary>
        public void Stop()
        {
            UnSubscribleFromEvents();
        }

        /// <summary>
        /// Slide control in
        /// </summary>
        /// <param name="duration">Duration time of the animation</param>
        public void SlideIn(double duration)
        {
            backToMyPosition.SlideIn(duration);
        }

        /// <summary>
        /// Slide control out
        /// </summary>
        /// <param name="duration">Duration time of the animation</param>
        public void SlideOut(double duration)
        {
            backToMyPosition.SlideOut(duration);
        }

        /// <summary>
        /// Subscribe to events
        /// </summary>
        private void SubscribleToEvents()
        {
            // Removing first stops a repeated Start from attaching every handler twice.
            UnSubscribleFromEvents();

            positioning.PositionChanged += OnPositionChanged;
            richMapPresenter.CenterChanged += OnMapCenterChanged;
            daylightInfo.HasDaylightChanged += OnHasDaylightChanged;
            appSettings.LocationEnabledChanged += OnLocationEnabledChanged;
            mapSettings.MapSettingsChanged += OnMapSettingsChanged;
            positioning.StatusChanged += OnGpsStatusChanged;
        }

        /// <summary>
        /// Unsubscribe from events if needed
        /// </summary>
        private void UnSubscribleFromEvents()
        {
            // positioning is set only in Start, so a null here means Start never ran and no
            // handlers exist to remove.
            if (positioning != null)
            {
                this.positioning.PositionChanged -= this.OnPositionChanged;
                this.richMapPresenter.CenterChanged -= this.OnMapCenterChanged;
                this.daylightInfo.HasDaylightChanged -= this.OnHasDaylightChanged;
                this.appSettings.LocationEnabledChanged -= this.OnLocationEnabledChanged;
                this.mapSettings.MapSettingsChanged -= this.OnMapSettingsChanged;
                this.positioning.StatusChanged -= this.OnGpsStatusChanged;
            }
        }

        /// <summary>
        /// Position has cahnged, update the widget
        /// </summary>
        /// <param name="sender">Object who issued the event</param>
        /// <param name="e">Event arguments</param>
        private void OnPositionChanged(object sender, EventArgs<GeoCoordinate> e)
        {
            this.UpdateValues();
        }

        /// <summary>
        /// Map center coordinates have changed, update the widget
        /// </summary>
        /// <param name="sender">Object who issued the event</param>
        /// <param name="e">Event arguments</param>
        private void OnMapCenterChanged(object sender, MapCenterChangedEventArgs e)
        {
            UpdateValues();
        }

        /// <summary>
        /// HasDaylight changed, update the widget if in automatic mode
        /// </summary>
        /// <param name="sender">Object who issued the event</param>
        /// <param name="e">Event arguments</param>
        private void OnHasDaylightChanged(object sender, EventArgs e)
        {
            // Shows mapSettings.DayMode, not the daylight value, so the mode setting decides how
            // daylight is applied.
            this.backToMyPosition.IsDayMode = mapSettings.DayMode;
        }

        /// <summary>
        /// Location enabled has changed, update the widget
        /// </summary>
        /// <param name="sender">Object who issued the event</param>
        /// <param name="e">Event arguments</param>
        private void OnLocationEnabledChanged(object sender, EventArgs e)
        {
            this.backToMyPosition.IsLocationEnabled = appSettings.LocationEnabled;
        }

        /// <summary>
        /// Map settings changed, update the widget
        /// </summary>
        /// <param name="sender">Object who issued the event</param>
        /// <param name="e">Event arguments</param>
        private void OnMapSettingsChanged(object sender, EventArgs e)
        {
            this.backToMyPosition.IsDayMode = mapSettings.DayMode;
        }

        /// <summary>
        /// Gps status has changed, update it on the widget
        /// </summary>
        /// <param name="sender">Object who issued event</param>
        /// <param name="e">Event arguments</param>
        private void OnGpsStatusChanged(object sender, EventArgs<PositioningStatus> e)
        {
            this.backToMyPosition.HasGps = positioning.GpsReady && positioning.Position != null;
        }

        /// <summary>
        /// Update all of the values at once
        /// </summary>
        private void UpdateValues()
        {
            GeoCoordinate mapCenter = richMapPresenter.Center;
            GeoCoordinate currentPosition = positioning.Position;

            UpdateDistanceAndUnit(mapCenter, currentPosition);
            UpdateDirection(currentPosition);
        }

        /// <summary>
        /// Update the distance to current position and its unit
        /// </summary>
        /// <param name="mapCenter">Center of the map</param>
        /// <param name="currentPosition">Current position of the device</param>
        private void UpdateDistanceAndUnit(GeoCoordinate mapCenter, GeoCoordinate currentPosition)
        {
            // Distance is left as it was when either point is missing or the position is unknown.
            if (mapCenter != null && currentPosition != null && !currentPosition.IsUnknown)
            {
                double distance = mapCenter.GetDistanceTo(currentPosition);
                GenericMeasure readableDistanceMeasure = DistanceHelper.GetReadableDistanceMeasure(distance, ApplicationContext.Services.AppSettings.Unit);
                backToMyPosition.Distance = readableDistanceMeasure.Value;
                backToMyPosition.Unit = readableDistanceMeasure.Unit;
            }
        }

        /// <summary>
        /// Update the direction to current position
        /// </summary>
        /// <param name="currentPosition">Current position of the device</param>
        private void UpdateDirection(GeoCoordinate currentPosition)
        {
            if (currentPosition != null)
            {
                // The arrow points from a fixed spot 37 pixels in from the bottom-left corner of
                // the viewport toward the device's position on screen.
                Windows.Foundation.Point to = richMapPresenter.GeoToPixel(GeoHelper.ToNMAACoordinates(currentPosition));
                Double margin = 37;
                Point from = new Point(margin, richMapPresenter.Viewport.Height - margin);

                Double xDistance = to.X - from.X;
                // Y is inverted because screen Y grows downward; this makes upward positive.
                Double yDistance = from.Y - to.Y;
                // Atan gives -90 to 90 degrees; subtracting 90 moves 0 to straight up. Example:
                // target straight right, yDistance 0, gives -90.
                Double angle = ((Math.Atan(yDistance / xDistance) - Math.PI / 2.0) * (180 / Math.PI));
                int angleDegrees = (int)angle;

                // Atan cannot tell left from right, so targets to the left get 180 added. Example:
                // target straight left gives -90 + 180 = 90.
                if (xDistance < 0)
                {
                    angleDegrees = 180 + angleDegrees;
                }
                backToMyPosition.Angle = angleDegrees;
            }
        }
    }
}
