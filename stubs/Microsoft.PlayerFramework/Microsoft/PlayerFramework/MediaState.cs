// Stands in for the Player Framework's MediaState: where a player was and whether it played, to restore it later.
using System;

namespace Microsoft.PlayerFramework
{
    public class MediaState
    {
        public bool IsPlaying { get; set; }
        public TimeSpan Position { get; set; }
    }
}
