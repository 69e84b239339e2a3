/*
 * Checks whether location access is allowed and creates GpsTask objects that deliver position
 * fixes to a GpsNotification callback. A GpsTask works in one of two ways. In the first, it
 * reports each changed position as the watcher raises it. In the second, a timer makes it report
 * the latest stored fix after a delay and then every loop interval, either a set number of times
 * or until cancelled. The watcher's event handlers store the latest fix in shared fields and
 * signal an AutoResetEvent, and the timer callback waits on that event while the watcher has no
 * data yet.
 */
using System;
using System.IO.IsolatedStorage;
using System.Device.Location;
using System.Threading;

namespace com.prirovel.client.sys.lbs
{
  public class BaseLocation : Gps {

    /// <summary>
    /// Returns four equal flags: all true unless a started watcher reports location access
    /// denied (location turned off), otherwise all false.
    /// </summary>
    public new bool[] gps()
    {
      bool[] status = new bool[] { false, false, false, false };
      bool[] locationServicesAvailable = new bool[] { true, true, true, true };

      // A watcher is started only long enough to read its Permission, then stopped again.
      GeoCoordinateWatcher gcw = new GeoCoordinateWatcher();
      gcw.Start();
      GeoPositionPermission gcwPermission = gcw.Permission;
      gcw.Stop();
      if (gcwPermission != GeoPositionPermission.Denied)
      {
        return locationServicesAvailable;
      }
      else
      {
        return status;
      }
    }

    /// <summary>
    /// This form has no timer, so reports come only from the watcher's position changes.
    /// </summary>
    public new Task location(GpsNotification callback)
    {
        return new GpsTask(callback);
    }

    public new Task location(GpsNotification callback, int delay, int loopDelay, int repeatCount, GpsOptions options)
    {
        // delay and loopDelay are milliseconds handed to the Timer; a repeatCount of 0 means
        // report until cancelled.
        GpsTask task = new GpsTask(callback, delay, loopDelay, repeatCount);

        return task;
    }

    public class GpsTask : Task
    {
      private GpsNotification callback;
      private Timer timer = null;
      /// <summary>
      /// Reports still to make. The callback-only constructor leaves it at -1, so isFinished stays
      /// false there until cancel runs.
      /// </summary>
      private int count = -1;
      private bool doForever = false;
      private GeoCoordinateWatcher watcher;
      private bool started = false;

      private double latitude = 0;
      private double longitude = 0;
      private double horizontalAccuracy = 0;
      /// <summary>
      /// The watcher handlers set this so that a check blocked for lack of data can go on. Being
      /// auto-reset, each Set frees one wait, and a Set with no waiter lets the next wait pass at
      /// once.
      /// </summary>
      private AutoResetEvent locationEvent;
      /// <summary>
      /// True when the last fix was unknown; the stored coordinates then keep their previous
      /// values.
      /// </summary>
      private bool unknown = false;

      private long Millis
      {
        get
        {
          var now = System.DateTime.Now;
          // UTC ticks minus the tick count of the Unix epoch, divided by 10,000 ticks per
          // millisecond, give milliseconds since the epoch.
          return (now.ToUniversalTime().Ticks - 621355968000000000L) / 10000;
        }
      }

      public GpsTask(GpsNotification callback, int delay, int loopDelay, int repeatCount)
      {
        this.callback = callback;
        this.count = repeatCount;

        if (count == 0)
        {
          doForever = true;
        }

        watcher = new GeoCoordinateWatcher();
        watcher.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(positionChanged);
        watcher.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(statusChanged);
        locationEvent = new AutoResetEvent(false);

        TimerCallback timerCallback = new TimerCallback(checkLocation);
        // The first check runs after delay ms and then every loopDelay ms; the watcher itself is
        // started on the first tick.
        timer = new Timer(timerCallback, null, delay, loopDelay);
      }

      public GpsTask(GpsNotification callback)
      {
        this.callback = callback;

        watcher = new GeoCoordinateWatcher();
        watcher.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(watcher_PositionChanged);
        watcher.Start();

        // Changes are detected by comparing against the stored coordinates, so on the emulator
        // this seed is also the baseline for the first report.
        if (Microsoft.Devices.Environment.DeviceType == Microsoft.Devices.DeviceType.Emulator)
        {
          this.latitude = 37.4953;
          this.longitude = -122.329798;
          this.horizontalAccuracy = 5;
          this.unknown = false;
        }
      }

      void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
      {
        // Only a fix that differs from the stored one is reported; positionChanged stores it
        // first, so the callback gets the new values.
        if (e.Position.Location.Longitude != longitude || e.Position.Location.Latitude != latitude)
        {
          positionChanged(sender, e);
          callback.onLocation(latitude, longitude, horizontalAccuracy, Millis);
        }
      }

      public bool cancel()
      {
        // Zeroing count with doForever off makes isFinished return true.
        count = 0;
        doForever = false;

        if (watcher != null)
        {
          watcher.Stop();
        }
        if (timer != null)
        {
          timer.Dispose();
        }
        return true;
      }

      private void checkLocation(Object stateInfo)
      {
        if (!started)
        {
          watcher.Start();
          started = true;
        }

        // Blocks the timer thread until a handler signals, while there is no data or location is
        // off without a denial; a denial skips the wait and is reported at once.
        if (watcher.Status == GeoPositionStatus.NoData ||
            (watcher.Status == GeoPositionStatus.Disabled &&
             watcher.Permission != GeoPositionPermission.Denied))
        {
          locationEvent.WaitOne();
        }

        // Error code 1 means permission denied; 2 means the last fix was unknown.
        if (watcher.Permission == GeoPositionPermission.Denied)
        {
          callback.onLocationError(1);
        }
        else if (unknown)
        {
          callback.onLocationError(2);
        }
        else
        {
          callback.onLocation(latitude, longitude, horizontalAccuracy, Millis);
        }

        if (!doForever)
        {
          // Example: repeatCount 3 takes count to 2, 1 and then 0 over three ticks, and the third
          // tick reports and then stops the watcher and the timer.
          count = count - 1;

          if (count <= 0)
          {
            watcher.Stop();
            timer.Dispose();
          }
        }
      }

      private void positionChanged(Object sender, GeoPositionChangedEventArgs<GeoCoordinate> coordinates)
      {
        if (coordinates.Position.Location.IsUnknown)
        {
          unknown = true;
        }
        else{
          latitude = coordinates.Position.Location.Latitude;
          longitude = coordinates.Position.Location.Longitude;
          horizontalAccuracy = coordinates.Position.Location.HorizontalAccuracy;
          unknown = false;
        }

        if(locationEvent != null)
        {
          locationEvent.Set();
        }
      }

      private void statusChanged(Object sender, GeoPositionStatusChangedEventArgs newStatus)
      {
        if (watcher.Status == GeoPositionStatus.Ready)
        {
          // The fix is stored before the waiting check is released, so it reports that position.
          positionChanged(sender, new GeoPositionChangedEventArgs<GeoCoordinate>(watcher.Position));
        }
        else if (watcher.Status == GeoPositionStatus.Disabled &&
                 watcher.Permission == GeoPositionPermission.Denied)
        {
          // Wakes a blocked check so that it reports the permission error.
          locationEvent.Set();
        }

        // On the emulator, a Disabled status stores fixed coordinates and releases the waiting
        // check, which then reports them.
        if (watcher.Status == GeoPositionStatus.Disabled &&
            Microsoft.Devices.Environment.DeviceType == Microsoft.Devices.DeviceType.Emulator)
        {
          this.latitude = 37.4953;
          this.longitude = -122.329798;
          this.horizontalAccuracy = 5;
          this.unknown = false;
          locationEvent.Set();
        }
      }

      public bool isFinished()
      {
        // True after cancel, or once a counted task's countdown lands on zero.
        return !doForever && count == 0;
      }
    }
  }
}
