using System;
using System.Linq;

namespace nokia.test.applicationtestlib.Playback
{
   /// <summary>
   /// Playback waits on TimeOffset, in milliseconds from the test start time, to reproduce recorded
   /// pacing.
   /// </summary>
   public interface ITimeOffsetedRecordedItem
    {
        /// <summary>
        /// Time offset of the Action.
        /// </summary>
        double TimeOffset { get; set; }

        /// <summary>
        ///Time that the items are paused from executing (TimerOffset). Pausing Time is a key element to execute playback as same as was recorded.
        /// </summary>
        double PauseTime { get; set; }
    }
}
