using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using com.prirovel.client.android.content;
using com.prirovel.client.sys.evnt;
using dorledex;

namespace com.prirovel.client.luaj
{
/*
* SysOrientation - controls screen and device orientation.  It tracks
* the device attitude to allow us to infer the actual state of the device.
* This is useful, for example, in knowing whether the app menu is anchored
* at the bottom of the screen or just off to the right/left of the screen
* when we're successfully rotating to a new portrait or landscape orientation.
*/
public class SysOrientation
{
    /// <summary>
    /// Single shared instance handed out by getOrientation; it is created lazily and is never
    /// cleared.
    /// </summary>
    static SysOrientation orientation = null;

    /* empirically derived thresholds for orientation */
    double xLandscapeThreshold = 0.8999999761581421;
    /// <summary>
    /// Hysteresis band: portrait flips to landscape only at |X| &gt;= 0.9, and landscape flips back
    /// only at |X| &lt;= 0.4, so readings in between keep the current state.
    /// </summary>
    double xPortraitThreshold = 0.4000000059604645;
    /// <summary>
    /// A reading whose |Z| is 0.5 or more is ignored, which covers a device lying roughly flat
    /// where X says little about rotation.
    /// </summary>
    double zThreshold = 0.5;

    /* class vars */
    Accelerometer accelerometer = null;
    /// <summary>
    /// None means no orientation has been seen yet; the first accelerometer reading with a frame
    /// set replaces it with the page's orientation.
    /// </summary>
    PageOrientation devOrientation = PageOrientation.None;

    /* fullscreen state */
    bool fullscreen = false;
    /// <summary>
    /// Page size saved on entering full screen, used to restore it on exit.
    /// </summary>
    double width = 0;
    double height = 0;
    /// <summary>
    /// Page that was active when full screen was last changed; a different active page means the
    /// saved state belongs to another page.
    /// </summary>
    PhoneApplicationPage page = null;
    bool systemTray = false;
    public IApplicationBar appBar = null;

    public PageOrientation DeviceOrientation
    {
        get { return devOrientation; }
    }

    public PageOrientation ScreenOrientation
    {
        get
        {
            if (frame != null)
            {
                PhoneApplicationPage app = (PhoneApplicationPage)frame.Content;
                return app.Orientation;
            }

            return PageOrientation.None;
        }
    }

    public PhoneApplicationFrame frame
    {
        get { return _frame; }
        // Moves the rotation handler from the old frame to the new one so events are never handled
        // twice. A null value would throw when the handler is attached.
        set
        {
            if (_frame != null)
            {
                _frame.OrientationChanged -= new EventHandler<OrientationChangedEventArgs>(orientationChanged);
            }
            _frame = value;
            _frame.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(orientationChanged);
        }
    }
    PhoneApplicationFrame _frame = null;

    /*
    * SysOrientation - constructs an instance and starts the accelerometer.
    */
    public SysOrientation()
    {
        start();
    }

    /*
    * Return the single static instance of orientation.
    */
    public static SysOrientation getOrientation()
    {
        // Not guarded by a lock, so this must be called from a single thread to avoid building two
        // instances and starting two accelerometers.
        if (orientation == null)
        {
            orientation = new SysOrientation();
        }
        return orientation;
    }

    /*
    * postDeviceOrientation - lower-level routine to inform the trampoline
    * that we're in a new orientation.  This requires that we translate our
    * Page Orientation enum into a more generic portrait/landscape string.
    */
    void postDeviceOrientation()
    {
        WinmoEvent evnt = WinmoEvent.getWinmoEvnet();
        if (evnt == null) return;

        // Anything that is not a landscape variant, including None, is reported as "portrait".
        string orientation = (po2po(devOrientation) == PageOrientation.Landscape) ? "landscape" : "portrait";
        evnt.postScreenEvent(41, 0, 0, orientation, 1); // 41 == Smartphone.OrientationDevice
    }

    /*
    * orientationChanged - event handler invoked when the screen is rotated.
    */
    public void orientationChanged(object event_sender, OrientationChangedEventArgs e)
    {
        WinmoEvent evnt = WinmoEvent.getWinmoEvnet();
        if (evnt == null) return;

        PhoneApplicationPage app = (PhoneApplicationPage)((PhoneApplicationFrame)event_sender).Content;

        int w = (int)Application.Current.Host.Content.ActualWidth;
        int h = (int)Application.Current.Host.Content.ActualHeight;
        // The script side receives width and height swapped for landscape, e.g. content of 480x800
        // is posted as 800x480.
        int g_w = (po2po(app.Orientation) == PageOrientation.Landscape) ? h : w;
        int g_h = (po2po(app.Orientation) == PageOrientation.Landscape) ? w : h;

        evnt.postScreenEvent(19, g_w, g_h, "", 1); // 19 == VK::Screen::OrientationEvent

        /* get the device orientation */
        if (app.SupportedOrientations == SupportedPageOrientation.PortraitOrLandscape)
        {
            devOrientation = po2po(app.Orientation);
            postDeviceOrientation();
        }
    }

    /*
    * start - private method to start the accelerometer.
    */
    private void start()
    {
        if (accelerometer == null)
        {
            accelerometer = new Accelerometer();
            // The handler is attached before Start so the first reading is not missed.
            accelerometer.ReadingChanged += new System.EventHandler<AccelerometerReadingEventArgs>(accelerometer_ReadingChanged);
            try
            {
                accelerometer.Start();
            }
            catch(AccelerometerFailedException)
            {
                // A start failure surfaces as a plain Exception, which reaches the caller of the
                // constructor or getOrientation.
                throw new Exception("accelerometer failed to start");
            }
        }
    }

    /*
    * accelerometer_ReadingChanges - invoked when the accelerometer gets a new
    * reading.  This is the callback point where we get the earliest indicator of
    * screen orientation change.  When we see that the screen has moved from
    * landscape to portrait, we can begin setting the app dimensions in the background
    * before the user notices that we've made a change.
    */
    private void accelerometer_ReadingChanged(object sender, AccelerometerReadingEventArgs e)
    {
        // Readings arrive off the UI thread; the page and frame may only be read on the
        // dispatcher.
        Deployment.Current.Dispatcher.BeginInvoke(() => readingChanged(e));
    }

    private void readingChanged(AccelerometerReadingEventArgs e)
    {
        if ((accelerometer != null) && (frame != null))
        {
            /* background updates to dimensions & orientation during orientation */
            PhoneApplicationPage app = (PhoneApplicationPage)frame.Content;

            // Freely rotating pages are handled by orientationChanged, so device tracking here
            // would post a second event for the same change.
            if (app.SupportedOrientations == SupportedPageOrientation.PortraitOrLandscape) return;

            if (devOrientation == PageOrientation.None)
            {
                devOrientation = po2po(app.Orientation);
                postDeviceOrientation();
                return;
            }

            // The checks use the current state, so each reading can move the state by at most one
            // step.
            if ((po2spo(devOrientation) == SupportedPageOrientation.Portrait) &&
                (Math.Abs(e.X) >= xLandscapeThreshold) && (Math.Abs(e.Z) < zThreshold))
            {
                devOrientation = PageOrientation.Landscape;
                postDeviceOrientation();
            }
            else if ((po2spo(devOrientation) == SupportedPageOrientation.Landscape) &&
                (Math.Abs(e.X) <= xPortraitThreshold) && (Math.Abs(e.Z) < zThreshold))
            {
                devOrientation = PageOrientation.Portrait;
                postDeviceOrientation();
            }
        }
    }

    /*
    * po2spo - convert a PageOrientation to a SupportedPageOrientation.
    * This is less helpful than you'd think, since there isn't a one-to-one
    * mapping between the two, as there is with many other Android and WinPhone
    * enumerations.
    */
    public static SupportedPageOrientation po2spo(PageOrientation o)
    {
        switch (o)
        {
            case PageOrientation.Landscape:
            case PageOrientation.LandscapeLeft:
            case PageOrientation.LandscapeRight:
                return SupportedPageOrientation.Landscape;

            case PageOrientation.PortraitUp:
            case PageOrientation.PortraitDown:
            case PageOrientation.Portrait:
                return SupportedPageOrientation.Portrait;
        }

        // None and any unlisted value map to PortraitOrLandscape.
        return SupportedPageOrientation.PortraitOrLandscape;
    }

    /*
    * po2po - map a PageOrientation onto either Portrait or Landscape.
    */
    public static PageOrientation po2po(PageOrientation o)
    {
        switch (o)
        {
            case PageOrientation.Landscape:
            case PageOrientation.LandscapeLeft:
            case PageOrientation.LandscapeRight:
                return PageOrientation.Landscape;

            case PageOrientation.PortraitUp:
            case PageOrientation.PortraitDown:
            case PageOrientation.Portrait:
                return PageOrientation.Portrait;
        }

        return PageOrientation.None;
    }

    /*
    * SetDimensions - private level routine to swap our dimensions so that we follow the
    * the backwards XNA_width/Android_height, and XNA_height/Android_width dimensions.
    */
    private void SetDimensions(SupportedPageOrientation orientation)
    {
        PhoneApplicationPage page = (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content;
        double width = page.Width;
        double height = page.Height;

        // Swaps only when the current size disagrees with the target orientation, so calling this
        // twice in a row does not swap back.
        if (((orientation == SupportedPageOrientation.Landscape) && (height > width)) ||
            ((orientation == SupportedPageOrientation.Portrait) && (width > height)))
        {
            height = page.Width;
            width = page.Height;
            page.Width = width;
            page.Height = height;
        }
    }

    /*
    * SetOrientation - apply a new orientation to our app, without specifying the ability
    * to track device orientation.
    */
    public bool SetOrientation(SupportedPageOrientation orientation)
    {
        PhoneApplicationPage page = (PhoneApplicationPage)((PhoneApplicationFrame)(Application.Current.RootVisual)).Content;
        // Returns false and leaves the size alone when the orientation is already set.
        if (page.SupportedOrientations != orientation)
        {
            page.SupportedOrientations = orientation;
            SetDimensions(orientation);
            return true;
        }
        return false;
    }

    /*
    * SetFullscreen - apply fullscreen/non-fullscreen app settings when it's time for
    * a video to go to full screen (i.e. all overlay UI must be hidden).
    */
    public bool SetFullscreen(bool fullscreen)
    {
        PhoneApplicationPage activePage =
            (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content;

        // No change is needed when the state already matches on the same page.
        if ((this.fullscreen == fullscreen) && (page == activePage)) return true;
        // Leaving full screen on a page that never entered it is skipped, because the saved app
        // bar, tray state and size belong to the old page.
        if ((page != activePage) && (!fullscreen)) return true;

        this.fullscreen = fullscreen;
        page = activePage;

        SupportedPageOrientation o = page.SupportedOrientations;
        if (fullscreen)
        {
            // The app bar and tray visibility are saved before they are hidden so the exit branch
            // can put them back.
            appBar = page.ApplicationBar;
            page.ApplicationBar = null;
            systemTray = Microsoft.Phone.Shell.SystemTray.IsVisible;
            Microsoft.Phone.Shell.SystemTray.IsVisible = false;
            width = page.ActualWidth;
            height = page.ActualHeight;

            int w = (int)Application.Current.Host.Content.ActualWidth;
            int h = (int)Application.Current.Host.Content.ActualHeight;
            // The full host size is used, swapped for landscape, e.g. a 480x800 host becomes
            // 800x480.
            double fs_w = (o == SupportedPageOrientation.Landscape) ? h : w;
            double fs_h = (o == SupportedPageOrientation.Landscape) ? w : h;

            page.Width = fs_w;
            page.Height = fs_h;
        }
        else
        {
            double rt_w = width;
            double rt_h = height;
            // The saved size is rotated to match the current orientation in case the page rotated
            // while in full screen.
            if (o == SupportedPageOrientation.Landscape)
            {
                if (height > width)
                {
                    rt_w = height;
                    rt_h = width;
                }
            }
            else if (o == SupportedPageOrientation.Portrait)
            {
                if (width > height)
                {
                    rt_h = width;
                    rt_w = height;
                }
            }

            page.Width = rt_w;
            page.Height = rt_h;
            Microsoft.Phone.Shell.SystemTray.IsVisible = systemTray;
            page.ApplicationBar = appBar;
            // The saved bar is released so a later entry saves a fresh one.
            appBar = null;
        }

        /* Reset the dimensions of the TordaBex */
        TordaBexType mediaElement = TordaBexType.getTordaBex();
        // The media element is resized after the page size changes, so it picks up the new
        // dimensions.
        if (mediaElement != null)
        {
            mediaElement.UpdateFullscreen();
        }

        return true;
    }
}
}
