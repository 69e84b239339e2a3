// Stands in for the phone's Microsoft.Phone.Tasks.MediaPlaybackControls (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Tasks
{
    [Flags]
    public enum MediaPlaybackControls
    {
        None = 0,
        Pause = 1,
        Stop = 2,
        Seek = 4,
        FastForward = 8,
        Rewind = 16,
        Skip = 32,
        All = 63
    }
}
