/*
 * Drives an unattended slideshow over an AlbumStoreUserControl. A DispatcherTimer fires every 350
 * ms, and while auto-flick is running each tick does one of three steps in turn: move the current
 * index by one, inject a double tap, then inject a second double tap. The index bounces between
 * the first and last item by flipping its step direction at either end. An app bar button toggles
 * the running flag and holds or releases a DisplayRequest so the screen stays on only while
 * flicking. The control is held through a weak reference, so ticks do nothing once it has been
 * collected, and Dispose removes the button and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.System.Display;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace AlbumStoreUserControl
{
    /// <summary>
    /// Auto-flick mode.
    /// </summary>
    public class AutoFlick : IDisposable
    {
        /// <summary>
        /// The step the next active tick will perform; the cycle is Flick, then ZoomIn, then
        /// ZoomOut, then back to Flick.
        /// </summary>
        private enum FlickState
        {
            Flick = 0,
            ZoomIn,
            ZoomOut
        }

        private FlickState m_flickState = FlickState.Flick;

        /// <summary>
        /// Weak so that this object does not keep the control alive; every tick must re-acquire it
        /// with TryGetTarget.
        /// </summary>
        private WeakReference<AlbumStoreUserControl> m_weakUserControl;
        private CommandBar m_appBar;
        private AppBarButton m_menuItem;
        private Windows.System.Display.DisplayRequest m_displayRequest;

        private bool m_bAutoFlickRunning;
        private DispatcherTimer m_autoFlickTimer;
        /// <summary>
        /// Direction of the next index move, either +1 or -1; it is reversed when the index reaches
        /// either end of the list.
        /// </summary>
        private int m_autoFlickDelta = 1;

        /// <summary>
        /// Construct 
        /// </summary>
        /// <param name="appBar"></param>
        /// <param name="startInFlickMode"></param>
        public AutoFlick(AlbumStoreUserControl userControl, CommandBar appBar, bool startInFlickMode)
        {
            m_weakUserControl = new WeakReference<AlbumStoreUserControl>(userControl);
            m_appBar = appBar;
            m_bAutoFlickRunning = startInFlickMode;

            m_autoFlickTimer = new DispatcherTimer();

            // 350 ms between states.
            const long WaitInterval = 350 * 10000;
            // TimeSpan(long) counts 100 ns ticks, so 350 * 10000 ticks gives 350 ms.
            m_autoFlickTimer.Interval = new TimeSpan(WaitInterval);
            m_autoFlickTimer.Tick += m_autoFlickTimer_Tick;
            // The timer starts whatever the flag says; while auto-flick is off, ticks skip the
            // gesture work.
            m_autoFlickTimer.Start();

            // add auto-flick menu item

            const string Flick = "AutoFlick";

            if (appBar != null)
            {
                AppBarButton existingMenuItem = null;

                // Looks for a button with the same label already on the bar, such as one added by
                // another AutoFlick, so that only one entry is shown; if several match, only the
                // last one found is removed.
                foreach (var menuItem in m_appBar.SecondaryCommands)
                {
                    AppBarButton button = menuItem as AppBarButton;
                    if (button != null)
                    {
                        if (button.Label == Flick)
                        {
                            existingMenuItem = button;
                        }
                    }
                }

                if (existingMenuItem != null)
                {
                    m_appBar.SecondaryCommands.Remove(existingMenuItem);
                }

                m_menuItem = new AppBarButton();
                m_menuItem.Label = Flick;
                m_menuItem.Click += ApplicationBarAutoFlickButton_Click;
                m_appBar.SecondaryCommands.Add(m_menuItem);
                // The display request exists only when an app bar was given, and it is activated
                // at once when starting in flick mode.
                m_displayRequest = new DisplayRequest();
                if (m_bAutoFlickRunning)
                {
                    m_displayRequest.RequestActive();
                }
            }
        }

        // Flag: Has Dispose already been called?
        bool m_disposed = false;

        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here without touching the bar or the timer again.
            if (m_disposed)
                return;

            if (disposing)
            {
                if ((m_appBar != null) && (m_menuItem != null))
                {
                    m_appBar.SecondaryCommands.Remove(m_menuItem);
                }

                // Stopping the timer ends the ticks, which would otherwise add the menu item that
                // was just removed back to the bar.
                m_autoFlickTimer.Stop();
            }

            m_disposed = true;
        }

        /// <summary>
        /// auto-flick menu option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplicationBarAutoFlickButton_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the mode, so RequestActive and RequestRelease alternate and stay
            // paired.
            m_bAutoFlickRunning = !m_bAutoFlickRunning;
            if (m_bAutoFlickRunning)
            {
                m_displayRequest.RequestActive();
            }
            else
            {
                m_displayRequest.RequestRelease();
            }
        }

        /// <summary>
        /// On timer tick, advance to next image if flicking is enabled
        /// Cycle between apply pinch and double & flick.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void m_autoFlickTimer_Tick(object sender, object e)
        {
            // only do this when remove menu option is on application bar
            if ((m_appBar != null) && (!m_appBar.SecondaryCommands.Contains(m_menuItem)))
            {
                // Puts the button back if it has been taken off the bar; this runs on every tick,
                // even when auto-flick is off.
                m_appBar.SecondaryCommands.Add(m_menuItem);
            }

            AlbumStoreUserControl userControl = null;

            if (m_bAutoFlickRunning)
            {
                // If the control has been collected, nothing happens and the state stays where it
                // was.
                if ( m_weakUserControl.TryGetTarget(out userControl))
                {
                    if (m_flickState == FlickState.Flick)
                    {
                        // Advance to next image.
                        if (userControl != null)
                        {
                            // Because this awaits while the timer keeps firing, the work of one
                            // tick can finish after later ticks have started.
                            int listCount = await userControl.ListCountAsync();

                            // A list of zero or one item is not moved, but the state still
                            // advances to ZoomIn.
                            if (listCount > 1)
                            {
                                // Example with 4 items: index 3 with delta +1 gives 4, which is
                                // clamped to 3 while delta turns -1; the next flicks go to 2, 1
                                // and 0, then -1 is clamped back to 0 and delta turns +1. Each end
                                // is therefore shown on two flicks in a row.
                                int newIndex = userControl.CurrentIndex + m_autoFlickDelta;
                                if (newIndex < 0)
                                {
                                    newIndex = 0;
                                    m_autoFlickDelta = 1;
                                }
                                else if (newIndex >= listCount)
                                {
                                    newIndex = listCount - 1;
                                    m_autoFlickDelta = -1;
                                }

                                userControl.CurrentIndex = newIndex;
                            }
                        }

                        // Perform a pinch operation.
                        m_flickState = FlickState.ZoomIn;
                    }
                    else
                    {
                        // Emulate gestures.
                        // Double tap gesture to zoom in and out.
                        // Swipe in different direction each time.
                        if (m_flickState == FlickState.ZoomIn)
                        {
                            // Double tap gesture to zoom in.
                            injectDoubleTap(userControl);
                            // The ZoomOut tick sends the same double tap again and then hands
                            // control back to Flick.
                            m_flickState = FlickState.ZoomOut;
                        }
                        else
                        {
                            // Double-tap gesture to zoom out.
                            injectDoubleTap(userControl);

                            // Perform a flick operation.
                            m_flickState = FlickState.Flick;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inject a double tap (without using store composeses input pane).
        /// </summary>
        /// <param name="userControl"></param>
        private void injectDoubleTap(AlbumStoreUserControl userControl)
        {
            // Timestamps start at 0 and are spaced 100 apart: press at 0, release at 100, press at
            // 200, release at 300, all at point (100, 100) with the same final argument 1.
            const ulong start = 0U;
            const uint delay = 100;

            // All four events are sent at once within this tick; only the timestamps passed in
            // separate them, so the receiver sees a quick press-release-press-release sequence.
            userControl.InternalViewSystem.OnPointerPressedManaged(start + 0 * delay, 100.0f, 100.0f, 1);
            userControl.InternalViewSystem.OnPointerReleasedManaged(start + 1 * delay, 100.0f, 100.0f, 1);
            userControl.InternalViewSystem.OnPointerPressedManaged(start + 2 * delay, 100.0f, 100.0f, 1);
            userControl.InternalViewSystem.OnPointerReleasedManaged(start + 3 * delay, 100.0f, 100.0f, 1);
        }
    }
}
