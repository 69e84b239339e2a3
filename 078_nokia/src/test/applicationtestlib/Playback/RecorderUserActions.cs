using nokia.test.applicationtestlib.Enums;

namespace nokia.test.applicationtestlib.Playback
{
    /// <summary>
    /// EnumMember values are what gets serialized; changing them breaks reading existing data.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "ContextType", Namespace = "http://www.nokia.com/UITestManager")]
    public enum ContextType
    {
        /// <summary>
        /// An element within the tested application process.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "TestedApplication")]
        TestedApplication,

        /// <summary>
        /// An element within process other than the tested application. The native application is selectable by name 
        /// e.g. use DataUtils.TestedApplicationName where the static value TestedApplicationName is set in TestSetup(ApplicationName).
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "NativeApplication")]
        NativeApplication,


        /// <summary>
        /// An element whithin Jupiter application process. Jupiter is a service screen that does not belong to the tested application.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "JupiterApplication")]
        JupiterApplication,

        /// <summary>
        /// This is used only internally and must not be used on any cases.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "Unknown")]
        Unknown

    }

    /// <summary>
    /// Unknown is the default value 0, so an unset TargetBy reads as Unknown rather than a usable
    /// strategy.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "TargetBy", Namespace = "http://www.nokia.com/UITestManager")]
    public enum TargetBy
    {
        /// <summary>
        /// This is used only internally and must not be used on any cases.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "Unknown")]
        Unknown, 

        
        /// <summary>
        /// Entity where Name or Coordinates do not apply. e.g. key press events.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "NotApplicable")]
        NotApplicable,

        /// <summary>
        /// Identifies element by name.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "Name")]
        Name, 

        /// <summary>
        /// Identifies element by coordinates. 
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "Coordinates")]
        Coordinates,

        /// <summary>
        /// Identifies element by coordinates and names. Search is done first by name and after that by coordinates.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value = "NameAndCoord")]
        NameAndCoord
    }
}
