using System;

namespace nokia.test.applicationtestlib.Playback
{
    /// <summary>
    /// Items sharing a SynchronizationID are coordinated; DeviceID routes the command to one
    /// target.
    /// </summary>
    public interface ISynchronizedRecordedItem
    {

        /// <summary>
        /// Signature for synchronized event.
        /// </summary>
        String SynchronizationID { get; set; }
        
        /// <summary>
        /// Specify device id to route command to the specific target.
        /// </summary>
        String DeviceID { get; set; }
    }
}
