#region

#endregion

namespace Nokia.RecordAndPlay.UITestRecorder
{
    /// <summary>
    ///   Supported commands for record and replay. This constant class defines which events can be recorded and played back. If you need to add a new type of event to be recorded, add a new constant and a method for recording it in the ApplicationRecorder.
    /// </summary>
    public class ExtendedSupportedCommands
    {
        /// <summary>
        /// Each value is the literal text of its own name, so any renamed constant changes what is
        /// written to the recording and breaks matching for files already recorded.
        /// </summary>
        public const string TapEvent = "TapEvent";
        public const string HoldEvent = "HoldEvent";
        public const string PanEvent = "PanEvent";
        public const string ApplicationBarStateChanged = "ApplicationBarStateChanged";
        public const string ApplicationBarMenuItemClick = "ApplicationBarMenuItemClick";
        public const string ApplicationBarButtonClick = "ApplicationBarButtonClick";
        public const string KeyPressedEvent = "KeyPressedEvent";
        public const string KeyboardClosedEvent = "KeyboardClosedEvent";
        public const string HardwareButton = "HardwareButton";
        /// <summary>
        /// TestStart and TestFinish bracket one test case; items outside a closed pair are dropped
        /// when unfinished cases are cleared.
        /// </summary>
        public const string TestStart = "TestStart";
        public const string TestFinish = "TestFinish";
        public const string XmlScreenshot = "XmlScreenshot";
        public const string MouseLeftButtonUpEvent = "MouseLeftButtonUpEvent";
        public const string MouseLeftButtonDownEvent = "MouseLeftButtonDownEvent";
        public const string ManipulationCompletedEvent = "ManipulationCompletedEvent";
        public const string ApplicationBarMenuItemSaveClick = "ApplicationBarMenuItemSaveClick";
    }
}
