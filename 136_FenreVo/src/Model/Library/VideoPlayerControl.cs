/*
 * A video control holding autostart, loop and hide-controls flags, all set only within this
 * assembly.
 */
using System;

namespace FenreVo.Model.Library
{
    class VideoPlayerControl : Control
    {
        public Boolean AutoStart { get; internal set; }

        public Boolean Loop { get; internal set; }

        public Boolean HideControls { get; internal set; }
    }
}
