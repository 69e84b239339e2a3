/*
 * Drives the location bar's text and state from the positioning service, and its day or night look
 * from map settings. Start renders once from the current values and then subscribes to position,
 * status, daylight and map-settings events. Stop detaches those handlers, and Terminate also tears
 * down the one-second timer. Position and status events both go through UpdateUI, which picks the
 * text and the state together. After a fix is lost, the timer rewrites the text each second with
 * the time elapsed since the service's GpsLostTime.
 */
using System;
using System.Device.Location;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Threading;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.FrameworkExtensions;
using Drive.Presenters.Controls.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.NMAA;

namespace Drive.Presenters.Controls
{
  public class LocationBarPresenter : ILocationBarPresenter
  {
    private readonly ILocationBar locationBar;

    private readonly IPositioningService positioning;

    private readonly IDaylightInfoService dayNightInfo;

    private readonly IMapSettingsService mapSettings;

    private readonly DispatcherTimer noGPSTimer;

    /// <summary>
    /// Set to true on the first fix and never cleared, so any later period without a fix counts as
    /// a lost signal rather than the initial search.
    /// </summary>
    private bool hadGps;

    public LocationBarPresenter(ILocationBar control)
    {
      locationBar = control;
      positioning = ApplicationContext.Services.Positioning;
      dayNightInfo = ApplicationContext.Services.DaylightInfo;
      mapSettings = ApplicationContext.Services.MapSettings;
      noGPSTimer = new DispatcherTimer()
                   {
                     Interval = TimeSpan.FromSeconds(1)
                   };
      noGPSTimer.Tick +=
        OnNoGPSTimerTicked;
      // Runs before hadGps can be set, so the bar starts with either the disabled text or the
      // searching text, and the timer is not started here.
      SetNoGpsText();
    }

    public void Start()
    {
      // The first render happens before subscribing, so the bar is correct even if no event ever
      // fires.
      UpdateUI();
      UpdateDayNight();
      positioning.PositionChanged += new EventHandler<EventArgs<GeoCoordinate>>(OnPositionChanged);
      positioning.StatusChanged += new EventHandler<EventArgs<PositioningStatus>>(OnGPSStatusChanged);
      dayNightInfo.HasDaylightChanged += new EventHandler<EventArgs>(OnHasDaylightChanged);
      mapSettings.MapSettingsChanged += new EventHandler<EventArgs>(OnMapSettingsChanged);
    }

    public void Stop()
    {
      positioning.PositionChanged -= new EventHandler<EventArgs<GeoCoordinate>>(OnPositionChanged);
      positioning.StatusChanged -= new EventHandler<EventArgs<PositioningStatus>>(OnGPSStatusChanged);
      dayNightInfo.HasDaylightChanged -= new EventHandler<EventArgs>(OnHasDaylightChanged);
      mapSettings.MapSettingsChanged -= new EventHandler<EventArgs>(OnMapSettingsChanged);
    }

    public void Terminate()
    {
      noGPSTimer.Tick -= OnNoGPSTimerTicked;
      StopNoGPSTimer();
      Stop();
    }

    public void SetVisibility(bool visible)
    {
      locationBar.Visibility = (visible ? Visibility.Visible : Visibility.Collapsed);
    }

    private void UpdateUI()
    {
      bool hasFix = positioning.GpsReady && positioning.Position != null;
      // hadGps is set before UpdateText runs, so SetNoGpsText sees the new value when it chooses
      // between the searching text and the lost text.
      if (!hadGps &&
            hasFix)
      {
        hadGps = true;
      }
      UpdateText(hasFix);
      LocationBarState locationBarState;
      // Disabled takes precedence over everything else. For example, positioning enabled, a fix
      // seen earlier and no fix now gives GpsLost.
      if (!positioning.Enabled) {
        locationBarState = LocationBarState.Disabled;
      }
      else if (!hadGps)
      {
        locationBarState = LocationBarState.Initial;
      }
      else
      {
        locationBarState = (!hasFix ? LocationBarState.GpsLost : LocationBarState.HasGps);
      }
      locationBar.SetState(locationBarState);
    }

    private void UpdateText(bool hasGps)
    {
      if (hasGps)
      {
        SetHasGpsText();
        // A fix ends the lost-signal timer; otherwise the next tick would overwrite the road name.
        StopNoGPSTimer();
        return;
      }
      SetNoGpsText();
    }

    private void UpdateDayNight()
    {
      // The daylight event and the map-settings event both land here, and only mapSettings.DayMode
      // is read.
      locationBar.IsDayMode = mapSettings.DayMode;
    }

    private void SetHasGpsText()
    {
      string combinedRouteAndRoadName = RoadNameHelper.GetCombinedRouteAndRoadName(positioning.RouteName, positioning.RoadName);
      string text = RoadNameHelper.ConvertRoadName(combinedRouteAndRoadName);
      locationBar.Text = text;
    }

    private void SetNoGpsText()
    {
      string string1 = null;
      if (!positioning.Enabled)
      {
        StopNoGPSTimer();
        string1 = StringResources.wp7_drive_gps_disabled_not;
      }
      else if (!hadGps)
      {
        string1 = StringResources.wp7_drive_looking_gps_not;
      }
      else
      {
        // Only the lost-signal case is timed, and the timer's tick handler writes the text, hence
        // the early return.
        StartNoGPSTimer();
        return;
      }
      locationBar.Text = string1;
    }

    private void StartNoGPSTimer()
    {
      // The guard keeps repeated UpdateUI calls from restarting the timer. The direct call shows
      // the elapsed time at once instead of after the first one-second interval.
      if (!noGPSTimer.IsEnabled)
      {
        OnNoGPSTimerTicked(null, null);
        noGPSTimer.Start();
      }
    }

    private void StopNoGPSTimer()
    {
      if (noGPSTimer.IsEnabled)
      {
        noGPSTimer.Stop();
      }
    }

    private void OnPositionChanged(object sender, EventArgs<GeoCoordinate> e)
    {
      UpdateUI();
    }

    private void OnGPSStatusChanged(object sender, EventArgs<PositioningStatus> e)
    {
      UpdateUI();
    }

    private void OnMapSettingsChanged(object sender, EventArgs e)
    {
      UpdateDayNight();
    }

    private void OnHasDaylightChanged(object sender, EventArgs e)
    {
      UpdateDayNight();
    }

    private void OnNoGPSTimerTicked(object sender, EventArgs e)
    {
      // The cast truncates, so a loss 90.7 seconds ago becomes 90 before it is formatted into the
      // lost-signal text.
      int secondsSinceLost = (int)DateTime.Now.Subtract(positioning.GpsLostTime).TotalSeconds;
      string readableTimeString = TimeHelper.GetReadableTimeString(secondsSinceLost, false);
      locationBar.Text = string.Format(StringResources.wp7_drive_gps_lost_not, readableTimeString);
    }
  }
}
