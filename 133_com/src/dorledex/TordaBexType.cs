using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using com.prirovel.client.luaj;
using com.prirovel.client.sys.media;
using Microsoft.MobilePartner.Controls;

namespace dorledex
{
    /// <summary>
    /// The video element of a page: hosts the engine's MediaElement (or the RTSP player) in its
    /// LayoutRoot, passes the player's events on to the script's media callback, and reports taps
    /// and flicks. The last one made is the one the bindings reach through getTordaBex.
    /// </summary>
    public class TordaBexType : UserControl
    {
        public delegate void FlickedHandler(UIElement sender, string direction);
        public delegate void ClickedHandler(TordaBexType sender);

        private static TordaBexType current;

        public readonly Grid LayoutRoot = new Grid();
        public MediaElement mediaElement;
        public RemoteMediaElement remoteMediaElement;
        public SysClosureCallback notifications;
        public MediaImpl.PlaybackImpl playback;
        public string lastClosed = "";
        public string lastFailed = "";
        public bool mediaEnded;

        public event FlickedHandler Flicked;
        public event ClickedHandler Clicked;

        public TordaBexType()
        {
            Content = LayoutRoot;
            current = this;
            Tap += (sender, e) =>
            {
                ClickedHandler clicked = Clicked;
                if (clicked != null) clicked(this);
            };
            ManipulationCompleted += (sender, e) =>
            {
                FlickedHandler flicked = Flicked;
                if (flicked == null || e.FinalVelocities == null) return;
                Point v = e.FinalVelocities.LinearVelocity;
                if (Math.Abs(v.X) >= Math.Abs(v.Y) && v.X != 0) flicked(this, v.X < 0 ? "left" : "right");
                else if (v.Y != 0) flicked(this, v.Y < 0 ? "up" : "down");
            };
        }

        public static TordaBexType getTordaBex() { return current; }

        /// <summary>Setting Playing, Paused or Stopped plays, pauses or stops the player.</summary>
        public MediaElementState CurrentState
        {
            get { return mediaElement == null ? MediaElementState.Closed : mediaElement.CurrentState; }
            set
            {
                if (mediaElement == null) return;
                if (value == MediaElementState.Playing) mediaElement.Play();
                else if (value == MediaElementState.Paused) mediaElement.Pause();
                else if (value == MediaElementState.Stopped) mediaElement.Stop();
            }
        }

        public void AddMediaElement()
        {
            mediaElement = new MediaElement();
            mediaElement.MediaOpened += (sender, e) =>
            {
                if (notifications == null) return;
                if (mediaElement.NaturalDuration.HasTimeSpan) notifications.onDuration(playback, (int)mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds);
                notifications.onSize(playback, mediaElement.NaturalVideoWidth, mediaElement.NaturalVideoHeight);
                notifications.onStarted(playback);
            };
            mediaElement.CurrentStateChanged += (sender, e) =>
            {
                if (notifications == null) return;
                switch (mediaElement.CurrentState)
                {
                    case MediaElementState.Playing: notifications.onPlaying(playback); break;
                    case MediaElementState.Paused: notifications.onPaused(playback); break;
                    case MediaElementState.Stopped: if (!mediaEnded) notifications.onStopped(playback); break;
                    case MediaElementState.Closed: lastClosed = DateTime.Now.ToString("o"); notifications.onClosed(playback); break;
                }
            };
            mediaElement.MediaEnded += (sender, e) =>
            {
                mediaEnded = true;
                if (notifications != null) notifications.onCompleted(playback);
            };
            mediaElement.MediaFailed += (sender, e) =>
            {
                lastFailed = e.ErrorException == null ? "failed" : e.ErrorException.Message;
                if (notifications != null) notifications.onError(playback, lastFailed, -1);
            };
        }

        public void RemoveMediaElement() { mediaElement = null; }

        public void AddRemoteMediaElement() { remoteMediaElement = new RemoteMediaElement(); }

        public void RemoveRemoteMediaElement() { remoteMediaElement = null; }

        /// <summary>The player fills the control, which the page sizes for full screen or not.</summary>
        public void UpdateFullscreen()
        {
            FrameworkElement player = (FrameworkElement)mediaElement ?? remoteMediaElement;
            if (player == null) return;
            player.Width = LayoutRoot.ActualWidth;
            player.Height = LayoutRoot.ActualHeight;
        }
    }
}
