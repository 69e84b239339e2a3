/*
 * Defines the recorded user actions used in UI test playback as data-contract types. An abstract
 * base holds page orientation, page name and targeting mode, and the tap, flick and zoom actions
 * add screen and internal coordinates plus gesture values. Each class extends GetProperties by
 * calling the base version first and appending its own names, so the list grows down the
 * hierarchy. Short and long descriptions join a time-offset prefix from the base class with points
 * formatted by the helpers here.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;
using nokia.test.applicationtestlib.Enums;


namespace nokia.test.applicationtestlib.Playback
{

    /// <summary>
    /// These KnownType entries let a DataContractSerializer accept the listed subclasses where a
    /// UserActionBase is declared. A subclass held as UserActionBase but missing from this list
    /// fails to serialize or deserialize.
    /// </summary>
    [KnownType(typeof(UserActionApplicationBarButtonClick))]
    [KnownType(typeof(UserActionApplicationBarMenuClick))]
    [KnownType(typeof(UserActionFlick))]
    [KnownType(typeof(UserActionGesture))]
    [KnownType(typeof(UserActionHardwareButtonBase))]
    [KnownType(typeof(UserActionDeviceOrientation))]
    [KnownType(typeof(UserActionHold))]
    [KnownType(typeof(UserActionKeyboardClosed))]
    [KnownType(typeof(UserActionKeyPress))]
    [KnownType(typeof(UserActionPan))]
    [KnownType(typeof(UserActionTap))]
    [KnownType(typeof(UserActionTestFinish))]
    [KnownType(typeof(UserActionTestStart))]
    [KnownType(typeof(UserActionApplicationBarStateChange))]
    [KnownType(typeof(UserActionZoom))]
    [DataContract(Name = "UserActionBase", Namespace = "http://schemas.example/UITestManager")]
    public abstract class UserActionBase : RecordedItem
    {
        /// <summary>
        /// Sets an Unknown context and a zero time offset. PageOrientation keeps its enum default,
        /// PageName stays null and TargetCoordinatesBy is not assigned here.
        /// </summary>
        protected UserActionBase()
            : base(ContextType.Unknown, 0.0)
        {
        }

        /// <summary>
        /// For actions not aimed at a point: it chains to the full constructor with
        /// TargetBy.NotApplicable.
        /// </summary>
        protected UserActionBase(double timeOffset, DeviceOrientationEnum pageOrientation, string pageName, ContextType contextType)
            : this(timeOffset, pageOrientation, TargetBy.NotApplicable, pageName, contextType)
        {
        }

        /// <summary>
        /// TargetCoordinatesBy and ContextType are inherited from RecordedItem, because they are
        /// not declared in this class.
        /// </summary>
        protected UserActionBase(double timeOffset, DeviceOrientationEnum pageOrientation, TargetBy targetCoordinatesBy, string pageName, ContextType contextType)
            : base(contextType, timeOffset)
        {
            PageOrientation = pageOrientation;
            TargetCoordinatesBy = targetCoordinatesBy;
            PageName = pageName;
            ContextType = contextType;
        }

        public DeviceOrientationEnum PageOrientation { get; set; }

        public string PageName { get; set; }

        /// <summary>
        /// Appends to the list the base class returns, so the inherited names come first and
        /// PageOrientation and PageName follow. Subclasses add their own names after these two.
        /// </summary>
        protected override IList<string> GetProperties()
        {
            var properties = base.GetProperties();
            properties.Add("PageOrientation");
            properties.Add("PageName");
            return properties;
        }

        /// <summary>
        /// The int casts truncate toward zero, so (12.7, -3.9) gives "Point (12;-3);". The trailing
        /// semicolon is part of the text.
        /// </summary>
        protected string GetDescriptionForPoint(double pointX, double pointY)
        {
            return string.Format("Point ({0};{1});", (int)pointX, (int)pointY);
        }

        /// <summary>
        /// If name contains '|', this returns the text before the first '|': "Btn|Grid" gives
        /// "Btn". Otherwise it returns the text after the last ',': "A,B,C" gives "C". A name with
        /// neither separator comes back whole. A null name throws NullReferenceException at
        /// Contains.
        /// </summary>
        protected string GetShortName(string name)
        {
            if (name.Contains("|"))
            {
                return name.Split('|').FirstOrDefault();
            }
            return name.Split(',').LastOrDefault();
        }
    }

    [DataContract(Name = "UserActionTap", Namespace = "http://schemas.example/UITestManager")]
    public class UserActionTap : UserActionBase, IPointBaseRecorderItem
    {
        /// <summary>
        /// Leaves ElementName null, and GetShortName cannot take null. DescriptionShort therefore
        /// needs ElementName to be set first.
        /// </summary>
        public UserActionTap()
        {
        }

        /// <summary>
        /// Builds a tap from coordinates alone. It uses an empty element name, zero internal
        /// coordinates, no popup, zero offset, Portrait, NotApplicable and an Unknown context.
        /// </summary>
        public UserActionTap(double coordinateX, double coordinateY)
            : this(coordinateX, coordinateY, string.Empty, 0, 0, null, 0,
                   DeviceOrientationEnum.Portrait, TargetBy.NotApplicable, string.Empty, ContextType.Unknown)
        {
        }

        /// <summary>
        /// contextType defaults to TestedApplication. ElementType and PageUri are not set by any
        /// constructor, only through their setters.
        /// </summary>
        public UserActionTap(double coordinateX, double coordinateY, string elementName,
                             double internalCoordinateX, double internalCoordinateY, int? popupIndex
                             , double timeOffset, DeviceOrientationEnum pageOrientation,
                             TargetBy targetCoordinatesBy, string pageName, ContextType contextType = ContextType.TestedApplication)
            : base(timeOffset, pageOrientation, targetCoordinatesBy, pageName, contextType)
        {
            CoordinateX = coordinateX;
            CoordinateY = coordinateY;
            ElementName = elementName;
            InternalCoordinateX = internalCoordinateX;
            InternalCoordinateY = internalCoordinateY;
            PopupIndex = popupIndex;
        }

        public double CoordinateX { get; set; }

        public double CoordinateY { get; set; }

        public double InternalCoordinateX { get; set; }

        public double InternalCoordinateY { get; set; }

        public string ElementName { get; set; }

        public string ElementType { get; set; }

        public string PageUri { get; set; }

        public int? PopupIndex { get; set; }

        /// <summary>
        /// The result is itself a format string. The literal "{0}" passes through as a placeholder,
        /// and DescriptionShort or DescriptionLong fills it with the element name. For example, a
        /// point of (10.6, 20.2) and an internal point of (3, 4) give "&lt;time&gt; Tap {0} Point
        /// (10;20); internal Point (3;4);".
        /// </summary>
        private string GetDescriptionCommon()
        {
            return string.Format("{0} Tap {1} {2} internal {3}"
                                 , GetDescriptionForTimeOffset(TimeOffset)
                                 , "{0}"
                                 , GetDescriptionForPoint(CoordinateX, CoordinateY)
                                 , GetDescriptionForPoint(InternalCoordinateX, InternalCoordinateY));
        }

        /// <summary>
        /// Fills the placeholder with the shortened name, so an ElementName of "A,B,OkButton" shows
        /// as "OkButton".
        /// </summary>
        public override string DescriptionShort
        {
            get
            {
                return String.Format(GetDescriptionCommon(), GetShortName(ElementName));
            }
        }

        /// <summary>
        /// Fills the placeholder with the full ElementName and appends the page name, which the
        /// short form leaves out.
        /// </summary>
        public override string DescriptionLong
        {
            get
            {
                return String.Format(GetDescriptionCommon(), ElementName) + " PageName:" + PageName;
            }
        }

        /// <summary>
        /// Returns a new list on each call. NotApplicable, which the coordinates-only constructor
        /// assigns, is not among these values.
        /// </summary>
        public override IEnumerable<TargetBy> ApplicableTargetsBy
        {
            get
            {
                return new List<TargetBy>() { TargetBy.Unknown, TargetBy.Coordinates, TargetBy.NameAndCoord };
            }
        }

        /// <summary>
        /// Adds eight names after the base names. ElementType and PageUri are included even though
        /// no constructor sets them.
        /// </summary>
        protected override IList<string> GetProperties()
        {
            var properties = base.GetProperties();
            properties.Add("CoordinateX");
            properties.Add("CoordinateY");
            properties.Add("ElementName");
            properties.Add("ElementType");
            properties.Add("PageUri");
            properties.Add("InternalCoordinateX");
            properties.Add("InternalCoordinateY");
            properties.Add("PopupIndex");
            return properties;
        }
    }

    [DataContract(Name = "UserActionFlick", Namespace = "http://schemas.example/UITestManager")]
    public class UserActionFlick : UserActionBase, IPointBaseRecorderItem
    {
        public UserActionFlick()
        {
        }

        /// <summary>
        /// Uses the same defaults as the coordinates-only tap constructor, with the given angle and
        /// velocity passed through.
        /// </summary>
        public UserActionFlick(double coordinateX, double coordinateY, int angle, int velocity)
            : this(coordinateX, coordinateY, string.Empty, 0, 0, null, 0, angle, velocity,
                   DeviceOrientationEnum.Portrait, TargetBy.NotApplicable, string.Empty, ContextType.Unknown)
        {
        }

        /// <summary>
        /// Unlike the tap constructor, this one takes angle and velocity between timeOffset and
        /// pageOrientation, so the parameter order differs between the two.
        /// </summary>
        public UserActionFlick(double coordinateX, double coordinateY, string elementName,
                               double internalCoordinateX, double internalCoordinateY, int? popupIndex,
                               double timeOffset, int angle, int velocity, DeviceOrientationEnum pageOrientation,
                               TargetBy targetCoordinatesBy, string pageName, ContextType contextType = ContextType.TestedApplication)
            : base(timeOffset, pageOrientation, targetCoordinatesBy, pageName, contextType)
        {
            CoordinateX = coordinateX;
            CoordinateY = coordinateY;
            ElementName = elementName;
            InternalCoordinateX = internalCoordinateX;
            InternalCoordinateY = internalCoordinateY;
            PopupIndex = popupIndex;
            Angle = angle;
            Velocity = velocity;
        }

        public double CoordinateX { get; set; }

        public double CoordinateY { get; set; }

        public double InternalCoordinateX { get; set; }

        public double InternalCoordinateY { get; set; }

        public string ElementName { get; set; }

        public int Angle { get; set; }

        public int Velocity { get; set; }

        public int? PopupIndex { get; set; }

        /// <summary>
        /// Shows only the time prefix, the truncated point and the angle. With the point (40.9, 80)
        /// and angle 90 it gives "&lt;time&gt; Flick Point (40;80); direction 90". Velocity and the
        /// element name do not appear.
        /// </summary>
        public override string DescriptionShort
        {
            get
            {
                return String.Format("{0} Flick {1} direction {2}"
                                     , GetDescriptionForTimeOffset(TimeOffset)
                                     , GetDescriptionForPoint(CoordinateX, CoordinateY)
                                     , Angle);
            }
        }

        /// <summary>
        /// The long form is the same as the short form.
        /// </summary>
        public override string DescriptionLong
        {
            get
            {
                return DescriptionShort;
            }
        }

        /// <summary>
        /// Yields the same three targets as UserActionTap. This version is a lazy iterator, so each
        /// enumeration runs it again.
        /// </summary>
        public override IEnumerable<TargetBy> ApplicableTargetsBy
        {
            get
            {
                yield return TargetBy.Unknown;
                yield return TargetBy.Coordinates;
                yield return TargetBy.NameAndCoord;
            }
        }

        /// <summary>
        /// Angle and Velocity come last, after the coordinate, name and popup entries.
        /// </summary>
        protected override IList<string> GetProperties()
        {
            var properties = base.GetProperties();
            properties.Add("CoordinateX");
            properties.Add("CoordinateY");
            properties.Add("ElementName");
            properties.Add("InternalCoordinateX");
            properties.Add("InternalCoordinateY");
            properties.Add("PopupIndex");
            properties.Add("Angle");
            properties.Add("Velocity");
            return properties;
        }
    }

    [DataContract(Name = "UserActionZoom", Namespace = "http://schemas.example/UITestManager")]
    public class UserActionZoom : UserActionBase, IPointBaseRecorderItem
    {
        public UserActionZoom()
        {
        }

        /// <summary>
        /// Unlike the tap and flick shortcuts, this one passes ContextType.TestedApplication
        /// instead of Unknown. It also uses a zero offset, Portrait and NotApplicable.
        /// </summary>
        public UserActionZoom(double coordinateX, double coordinateY, double startDistance, double endDistance,
                              double duration)
            : this(coordinateX, coordinateY, string.Empty, 0, 0, startDistance, endDistance,
                   duration, 0, DeviceOrientationEnum.Portrait, TargetBy.NotApplicable, string.Empty, ContextType.TestedApplication)
        {

        }

        /// <summary>
        /// No constructor here sets PopupIndex, so it stays null until it is assigned.
        /// </summary>
        public UserActionZoom(double coordinateX, double coordinateY, string elementName,
                              double internalcoordinateX, double internalcoordinateY, double startDistance,
                              double endDistance, double duration, double timeOffset,
                              DeviceOrientationEnum pageOrientation, TargetBy targetCoordinatesBy, string pageName, ContextType contextType = ContextType.TestedApplication)
            : base(timeOffset, pageOrientation, targetCoordinatesBy, pageName, contextType)
        {
            CoordinateX = coordinateX;
            CoordinateY = coordinateY;
            ElementName = elementName;
            InternalCoordinateX = internalcoordinateX;
            InternalCoordinateY = internalcoordinateY;
            StartDistance = startDistance;
            EndDistance = endDistance;
            Duration = duration;
        }

        public double CoordinateX { get; set; }

        public double CoordinateY { get; set; }

        public string ElementName { get; set; }

        public double InternalCoordinateX { get; set; }

        public double InternalCoordinateY { get; set; }

        public double StartDistance { get; set; }

        public double EndDistance { get; set; }

        public double Duration { get; set; }

        /// <summary>
        /// Contains only the time prefix and the word "Zoom". Coordinates, distances and duration
        /// are not described.
        /// </summary>
        public override string DescriptionShort
        {
            get
            {
                return String.Format("{0} Zoom", GetDescriptionForTimeOffset(TimeOffset));
            }
        }

        /// <summary>
        /// The long form repeats the short form.
        /// </summary>
        public override string DescriptionLong
        {
            get
            {
                return DescriptionShort;
            }
        }

        /// <summary>
        /// Yields the same three targets as the tap and flick actions.
        /// </summary>
        public override IEnumerable<TargetBy> ApplicableTargetsBy
        {
            get
            {
                yield return TargetBy.Unknown;
                yield return TargetBy.Coordinates;
                yield return TargetBy.NameAndCoord;
            }
        }

        /// <summary>
        /// Adds eight names: coordinates, element name, internal coordinates, then StartDistance,
        /// EndDistance and Duration.
        /// </summary>
        protected override IList<string> GetProperties()
        {
            var properties = base.GetProperties();
            properties.Add("CoordinateX");
            properties.Add("CoordinateY");
            properties.Add("ElementName");
            properties.Add("InternalCoordinateX");
            properties.Add("InternalCoordinateY");
            properties.Add("StartDistance");
            properties.Add("EndDistance");
            properties.Add("Duration");
            return properties;
        }

        /// <summary>
        /// Declared after GetProperties and not among the names that method adds for this class.
        /// </summary>
        public int? PopupIndex { get; set; }
    }
}
