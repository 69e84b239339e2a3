// Replaces the partner controls' RemoteMediaElement: the RTSP player element backed by a native client library. No
// RTSP client exists here, so it keeps the source, volume and the play, pause and stop states only.
using System;
using System.Windows;

namespace Microsoft.MobilePartner.Controls
{
    public class RemoteMediaElement : FrameworkElement
    {
        private static string nativeDllName;

        public static void SetNativeDllName(string name) { nativeDllName = name; }

        public Uri Source { get; set; }
        public double Volume { get; set; }
        public TimeSpan Position { get; set; }
        public bool CanSeek { get { return false; } }
        public Duration NaturalDuration { get { return Duration.Automatic; } }
        public RemoteMediaElementState CurrentState { get; private set; }

        public void Play() { if (Source != null) CurrentState = RemoteMediaElementState.Playing; }
        public void Pause() { if (CurrentState == RemoteMediaElementState.Playing) CurrentState = RemoteMediaElementState.Paused; }
        public void Stop() { CurrentState = RemoteMediaElementState.Stopped; }
    }
}
