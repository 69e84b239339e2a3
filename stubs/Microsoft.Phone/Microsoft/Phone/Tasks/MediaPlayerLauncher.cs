// Stands in for the phone's Microsoft.Phone.Tasks.MediaPlayerLauncher (Microsoft.Phone.dll): playing media full-screen is recorded for the host to print.
using System;
using PhoneHostRuntime;

namespace Microsoft.Phone.Tasks
{
    public sealed class MediaPlayerLauncher
    {
        public Uri Media { get; set; }

        public MediaPlaybackControls Controls { get; set; }

        public MediaPlayerOrientation Orientation { get; set; }

        public void Show()
        {
            HostRecords.Add("launcher", "MediaPlayerLauncher" + " Media=" + Media + " Controls=" + Controls + " Orientation=" + Orientation);
        }
    }
}
