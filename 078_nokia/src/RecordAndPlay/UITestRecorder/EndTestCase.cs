using System;
using nokia.test.applicationtestlib.Playback;

namespace Nokia.RecordAndPlay.UITestRecorder
{
    /// <summary>
    /// Closes open views that popup usage e.g. opened popup dialogs.
    /// </summary>
    [Flags]
    public enum EndTestCase
    {
      
        /// <summary>
        ///   Do not close popup dialogs.
        /// </summary>
        NoPopup = 1
        , 

        /// <summary>
        /// Make sure appexit will happen
        /// </summary>
        AppExit = 2
    }
}
