/*
 * Declares two playback enums; only HardwareButtons carries data-contract attributes, so it can be
 * serialized under the given contract name and namespace.
 */
namespace nokia.test.applicationtestlib.Playback
{
    public enum RequestModeType
    {
        Standard,
        PostRecord,
        Replay,
        Remote
    }

    [System.Runtime.Serialization.DataContractAttribute(Name = "HardwareButtons", Namespace = "http://www.nokia.com/UITestManager")]
    public enum HardwareButtons
    {
        /// <summary>
        /// EnumMember without a Value serializes each button under its own member name.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute] Back, [System.Runtime.Serialization.EnumMemberAttribute] Start, [System.Runtime.Serialization.EnumMemberAttribute] Search, [System.Runtime.Serialization.EnumMemberAttribute] Camera,
        [System.Runtime.Serialization.EnumMemberAttribute] Power, [System.Runtime.Serialization.EnumMemberAttribute] VolumeUp, [System.Runtime.Serialization.EnumMemberAttribute] VolumeDown
    }
}
