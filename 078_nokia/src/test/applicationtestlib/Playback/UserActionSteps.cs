using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using nokia.test.applicationtestlib.Enums;

namespace nokia.test.applicationtestlib.Playback
{
    /// <summary>
    /// Opens a test case: recorded at the first page of the app, in that page's orientation.
    /// </summary>
    [DataContract(Name = "UserActionTestStart", Namespace = "http://schemas.example/UITestManager")]
    public class UserActionTestStart : UserActionBase
    {
        public UserActionTestStart()
        {
        }

        public UserActionTestStart(DeviceOrientationEnum pageOrientation)
            : base(0, pageOrientation, string.Empty, ContextType.TestedApplication)
        {
        }

        public override string DescriptionShort
        {
            get { return String.Format("{0} Test start", GetDescriptionForTimeOffset(TimeOffset)); }
        }

        public override string DescriptionLong
        {
            get { return DescriptionShort + " PageOrientation:" + PageOrientation; }
        }
    }

    /// <summary>
    /// Closes a test case.
    /// </summary>
    [DataContract(Name = "UserActionTestFinish", Namespace = "http://schemas.example/UITestManager")]
    public class UserActionTestFinish : UserActionBase
    {
        public UserActionTestFinish()
        {
        }

        public UserActionTestFinish(double timeOffset)
            : base(timeOffset, DeviceOrientationEnum.Portrait, string.Empty, ContextType.TestedApplication)
        {
        }

        public override string DescriptionShort
        {
            get { return String.Format("{0} Test finish", GetDescriptionForTimeOffset(TimeOffset)); }
        }

        public override string DescriptionLong
        {
            get { return DescriptionShort; }
        }
    }

    /// <summary>
    /// A key typed into the named element: the key's text and its platform key code.
    /// </summary>
    [DataContract(Name = "UserActionKeyPress", Namespace = "http://schemas.example/UITestManager")]
    public class UserActionKeyPress : UserActionBase
    {
        public UserActionKeyPress()
        {
        }

        public UserActionKeyPress(string elementName, string key, int keyCode, double timeOffset, DeviceOrientationEnum pageOrientation, string pageName)
            : base(timeOffset, pageOrientation, pageName, ContextType.TestedApplication)
        {
            ElementName = elementName;
            Key = key;
            KeyCode = keyCode;
        }

        public string ElementName { get; set; }

        public string Key { get; set; }

        public int KeyCode { get; set; }

        public override string DescriptionShort
        {
            get { return String.Format("{0} Key {1} in {2}", GetDescriptionForTimeOffset(TimeOffset), Key, GetShortName(ElementName)); }
        }

        public override string DescriptionLong
        {
            get { return String.Format("{0} Key {1} ({2}) in {3}", GetDescriptionForTimeOffset(TimeOffset), Key, KeyCode, ElementName) + " PageName:" + PageName; }
        }

        protected override IList<string> GetProperties()
        {
            var properties = base.GetProperties();
            properties.Add("ElementName");
            properties.Add("Key");
            properties.Add("KeyCode");
            return properties;
        }
    }

    /// <summary>
    /// The keyboard closed: the text control lost the focus.
    /// </summary>
    [DataContract(Name = "UserActionKeyboardClosed", Namespace = "http://schemas.example/UITestManager")]
    public class UserActionKeyboardClosed : UserActionBase
    {
        public UserActionKeyboardClosed()
        {
        }

        public UserActionKeyboardClosed(double timeOffset, DeviceOrientationEnum pageOrientation, string pageName)
            : base(timeOffset, pageOrientation, pageName, ContextType.TestedApplication)
        {
        }

        public override string DescriptionShort
        {
            get { return String.Format("{0} Keyboard closed", GetDescriptionForTimeOffset(TimeOffset)); }
        }

        public override string DescriptionLong
        {
            get { return DescriptionShort + " PageName:" + PageName; }
        }
    }

    /// <summary>
    /// A hardware button pressed, e.g. Back.
    /// </summary>
    [DataContract(Name = "UserActionHardwareButtonBase", Namespace = "http://schemas.example/UITestManager")]
    public class UserActionHardwareButtonBase : UserActionBase
    {
        public UserActionHardwareButtonBase()
        {
        }

        public UserActionHardwareButtonBase(double timeOffset, DeviceOrientationEnum pageOrientation, string pageName, HardwareButtons button)
            : base(timeOffset, pageOrientation, pageName, ContextType.TestedApplication)
        {
            Button = button;
        }

        public HardwareButtons Button { get; set; }

        public override string DescriptionShort
        {
            get { return String.Format("{0} Hardware button {1}", GetDescriptionForTimeOffset(TimeOffset), Button); }
        }

        public override string DescriptionLong
        {
            get { return DescriptionShort + " PageName:" + PageName; }
        }

        protected override IList<string> GetProperties()
        {
            var properties = base.GetProperties();
            properties.Add("Button");
            return properties;
        }
    }

    /// <summary>
    /// The application bar's menu opened or closed by the user.
    /// </summary>
    [DataContract(Name = "UserActionApplicationBarStateChange", Namespace = "http://schemas.example/UITestManager")]
    public class UserActionApplicationBarStateChange : UserActionBase
    {
        public UserActionApplicationBarStateChange()
        {
        }

        public UserActionApplicationBarStateChange(bool isMenuVisible, double timeOffset, DeviceOrientationEnum pageOrientation, string pageName)
            : base(timeOffset, pageOrientation, pageName, ContextType.TestedApplication)
        {
            IsMenuVisible = isMenuVisible;
        }

        public bool IsMenuVisible { get; set; }

        public override string DescriptionShort
        {
            get { return String.Format("{0} Application bar menu {1}", GetDescriptionForTimeOffset(TimeOffset), IsMenuVisible ? "opened" : "closed"); }
        }

        public override string DescriptionLong
        {
            get { return DescriptionShort + " PageName:" + PageName; }
        }

        protected override IList<string> GetProperties()
        {
            var properties = base.GetProperties();
            properties.Add("IsMenuVisible");
            return properties;
        }
    }

    /// <summary>
    /// An application bar button clicked, by its zero-based index in the bar.
    /// </summary>
    [DataContract(Name = "UserActionApplicationBarButtonClick", Namespace = "http://schemas.example/UITestManager")]
    public class UserActionApplicationBarButtonClick : UserActionBase
    {
        public UserActionApplicationBarButtonClick()
        {
        }

        public UserActionApplicationBarButtonClick(int zeroBasedIndex, double timeOffset, DeviceOrientationEnum pageOrientation, string pageName)
            : base(timeOffset, pageOrientation, pageName, ContextType.TestedApplication)
        {
            ZeroBasedIndex = zeroBasedIndex;
        }

        public int ZeroBasedIndex { get; set; }

        public override string DescriptionShort
        {
            get { return String.Format("{0} Application bar button {1}", GetDescriptionForTimeOffset(TimeOffset), ZeroBasedIndex); }
        }

        public override string DescriptionLong
        {
            get { return DescriptionShort + " PageName:" + PageName; }
        }

        protected override IList<string> GetProperties()
        {
            var properties = base.GetProperties();
            properties.Add("ZeroBasedIndex");
            return properties;
        }
    }

    /// <summary>
    /// An application bar menu item clicked, by its zero-based index in the menu.
    /// </summary>
    [DataContract(Name = "UserActionApplicationBarMenuClick", Namespace = "http://schemas.example/UITestManager")]
    public class UserActionApplicationBarMenuClick : UserActionBase
    {
        public UserActionApplicationBarMenuClick()
        {
        }

        public UserActionApplicationBarMenuClick(int zeroBasedIndex, double timeOffset, DeviceOrientationEnum pageOrientation, string pageName)
            : base(timeOffset, pageOrientation, pageName, ContextType.TestedApplication)
        {
            ZeroBasedIndex = zeroBasedIndex;
        }

        public int ZeroBasedIndex { get; set; }

        public override string DescriptionShort
        {
            get { return String.Format("{0} Application bar menu item {1}", GetDescriptionForTimeOffset(TimeOffset), ZeroBasedIndex); }
        }

        public override string DescriptionLong
        {
            get { return DescriptionShort + " PageName:" + PageName; }
        }

        protected override IList<string> GetProperties()
        {
            var properties = base.GetProperties();
            properties.Add("ZeroBasedIndex");
            return properties;
        }
    }

    /// <summary>
    /// Named as a known type of recorded actions; the recorder here records no orientation change.
    /// </summary>
    [DataContract(Name = "UserActionDeviceOrientation", Namespace = "http://schemas.example/UITestManager")]
    public abstract class UserActionDeviceOrientation : UserActionBase
    {
    }

    /// <summary>
    /// Named as a known type of recorded items; the recorder here records no screen dialog.
    /// </summary>
    [DataContract(Name = "UserActionScreenDialog", Namespace = "http://schemas.example/UITestManager")]
    public abstract class UserActionScreenDialog : UserActionBase
    {
    }
}
