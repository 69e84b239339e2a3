// Stands in for the phone's Microsoft.Devices.MediaHistory (Microsoft.Phone.dll): the media hub's
// now-playing item and recent plays, recorded for the host to print.
using PhoneHostRuntime;

namespace Microsoft.Devices
{
    public sealed class MediaHistory
    {
        private static readonly MediaHistory instance = new MediaHistory();
        private MediaHistoryItem nowPlaying;

        private MediaHistory()
        {
        }

        public static MediaHistory Instance
        {
            get { return instance; }
        }

        public MediaHistoryItem NowPlaying
        {
            get { return nowPlaying; }
            set
            {
                nowPlaying = value;
                HostRecords.Add("media", "NowPlaying " + (value != null ? value.Title : null));
            }
        }

        public void WriteRecentPlay(MediaHistoryItem item)
        {
            HostRecords.Add("media", "RecentPlay " + item.Title);
        }
    }
}
