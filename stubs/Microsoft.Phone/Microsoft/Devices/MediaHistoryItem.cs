// Stands in for the phone's Microsoft.Devices.MediaHistoryItem (Microsoft.Phone.dll).
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Devices
{
    public class MediaHistoryItem
    {
        public const int MaxImageSize = 16 * 1024;

        public MediaHistoryItem()
        {
            PlayerContext = new Dictionary<string, string>();
        }

        public string Title { get; set; }

        public Stream ImageStream { get; set; }

        public IDictionary<string, string> PlayerContext { get; private set; }
    }
}
