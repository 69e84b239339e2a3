using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using nokia.test.applicationtestlib.Enums;

namespace nokia.test.applicationtestlib.Playback
{
    /// <summary>
    /// Record of Gesture UserAction
    /// </summary>
    [DataContract(Namespace = "http://schemas.example/UITestManager", Name = "UserActionGesture")]
    public class UserActionGesture : UserActionBase
    {
        #region Types
        /// <summary>
        /// Gesture point
        /// </summary>
        public class UserActionGesturePoint : BaseItem, ITimeOffsetedRecordedItem
        {
            /// <summary>
            /// State of each single gesture point
            /// </summary>
            public enum UserActionGesturePointState
            {
                /// <summary>
                /// Point image is added
                /// </summary>
                Down,
                /// <summary>
                /// Point image is removed
                /// </summary>
                Up,
                /// <summary>
                /// Location of point was changed
                /// </summary>
                Move
            }

            double x;
            double y;
            int id;
            double timeOffset;
            double pauseTime;

            UserActionGesturePointState state;
            string elementName;
            double internalCoordinateX;
            double internalCoordinateY;

            /// <summary>
            /// Default constructor
            /// </summary>
            public UserActionGesturePoint()
                : this(0, 0, 0, 0, UserActionGesturePointState.Down, null, 0, 0)
            {
            }

            /// <summary>
            /// Constructor
            /// </summary>
            public UserActionGesturePoint(double x, double y, int fingerID, double timeOffset, UserActionGesturePointState fingerState, string elementName, double internalCoordinateX, double internalCoordinateY)
            {
                // PauseTime is not a constructor parameter, so it stays 0 until set separately.
                // The parameterless constructor gives a Down point at (0, 0) for finger 0 with a
                // null element name.
                this.X = x;
                this.Y = y;
                this.FingerID = fingerID;
                this.TimeOffset = timeOffset;
                this.FingerState = fingerState;
                this.ElementName = elementName;
                this.InternalCoordinateX = internalCoordinateX;
                this.InternalCoordinateY = internalCoordinateY;

            }

            /// <summary>
            /// The x value of this single gesture point
            /// </summary>
            public double X
            {
                get { return this.x; }
                set { this.x = value; }
            }

            /// <summary>
            /// The y value of this single gesture point
            /// </summary>
            public double Y
            {
                get { return this.y; }
                set { this.y = value; }
            }

            /// <summary>
            /// FingerId of this gesture point. Can be 0, 1 or 2
            /// </summary>
            public int FingerID
            {
                // Nothing here limits the value to the documented 0, 1 or 2; any int is stored.
                get { return this.id; }
                set { this.id = value; }
            }

            /// <summary>
            /// TimeOffset of this gesture point
            /// </summary>
            public double TimeOffset
            {
                get { return this.timeOffset; }
                set { this.timeOffset = value; }
            }

            /// <summary>
            /// Optional pause time in milliseconds.
            /// </summary>
            public double PauseTime
            {
                get { return this.pauseTime; }
                set { this.pauseTime = value; }
            }

            /// <summary>
            /// State of this gesture point. Can be Down, Move or Up
            /// </summary>
            public UserActionGesturePointState FingerState
            {
                get { return this.state; }
                set { this.state = value; }
            }

            /// <summary>
            /// Name of this gesture point.
            /// </summary>
            public string ElementName
            {
                get { return this.elementName; }
                set { this.elementName = value; }
            }

            /// <summary>
            /// Relative internal X coordinate of this gesture point.
            /// </summary>
            public double InternalCoordinateX
            {
                get { return this.internalCoordinateX; }
                set { this.internalCoordinateX = value; }
            }

            /// <summary>
            /// Relative internal Y coordinate of this gesture point.
            /// </summary>
            public double InternalCoordinateY
            {
                get { return this.internalCoordinateY; }
                set { this.internalCoordinateY = value; }
            }

            /// <summary>
            /// Returns list of tyoe's properties
            /// </summary>
            protected override IList<string> GetProperties()
            {
                IList<string> properties = base.GetProperties();
                properties.Add("X");
                properties.Add("Y");
                properties.Add("FingerID");
                properties.Add("TimeOffset");
                properties.Add("PauseTime");
                properties.Add("FingerState");
                properties.Add("ElementName");
                properties.Add("InternalCoordinateX");
                properties.Add("InternalCoordinateY");

                return properties;
            }
        }

        #endregion //Types

        #region Members

        int? popupIndex;

        /// <summary>
        /// Points are kept in recorded order, and the first and last entries drive TimeOffset and
        /// the descriptions. The parameterless path always assigns an empty list, but the list
        /// constructor stores whatever it is given, including null.
        /// </summary>
        List<UserActionGesturePoint> gestures;

        #endregion

        /// <summary>
        /// Default cosntructor
        /// </summary>
        public UserActionGesture()
            : this(0)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="gestures">List of UserActionGesturePoint objects that represent a whole
        /// gesture - from down to move and back to up state.</param>
        /// <param name="popupIndex">Null if not popup action.</param>
        /// <param name="pageOrientation">Orientation of current page.</param>
        /// <param name="targetCoordinatesBy">How original target point was identified.</param>
        /// <param name="pageName">In which page this action was recorded.</param>
        /// <param name="contextType">What was the source of this event.</param>
        public UserActionGesture(List<UserActionGesturePoint> gestures, int? popupIndex, DeviceOrientationEnum pageOrientation, TargetBy targetCoordinatesBy, string pageName, ContextType contextType = ContextType.TestedApplication)
          : base(0, pageOrientation, targetCoordinatesBy, pageName, contextType)
        {
            // The list is stored by reference, not copied, so later changes the caller makes to it
            // show up in this record.
            this.Gestures = gestures;
            this.PopupIndex = popupIndex;
        }

        /// <summary>
        /// Reads of TimeOffset never return this argument. The override takes the value from the
        /// first point instead, or 0 while the list is empty.
        /// </summary>
        public UserActionGesture(double timeOffset)
          : base(timeOffset, DeviceOrientationEnum.Portrait, String.Empty, ContextType.NativeApplication)
        {
            this.Gestures = new List<UserActionGesturePoint>();
        }

        /// <summary>
        /// We need to override TimeOffset here, because we need this record to mean the original time offset,
        /// otherwise we need more variables to keep it. So it´s simpler to take first item from gestures
        /// </summary>
        public override double TimeOffset
        {
            get
            {
                // An empty list reports 0 instead of throwing. The setter drops every assignment,
                // so moving a gesture in time means changing the TimeOffset of its points.
                if (Gestures.Count > 0)
                {
                    return Gestures[0].TimeOffset;
                }
                return 0;
            }
            set
            {
                //We don't set it
            }
        }

        /// <summary>
        /// Index of the Popup in which was the Gesture performed
        /// </summary>
        public int? PopupIndex
        {
            get { return this.popupIndex; }
            set { this.popupIndex = value; }
        }

        private string GetDescriptionCommon()
        {
            // Needs at least one point: unlike TimeOffset, First() and Last() throw
            // InvalidOperationException on an empty list. Duration is the last point's time offset
            // minus the first's, truncated, so points at 100 and 350.7 give "duration 250 ms".
            // With a single point, start and end are the same and duration is 0. As in the other
            // actions, "{0}" and "{1}" are left as slots for the element names.
            return String.Format("{0} Gesture from {1} {2} to {3} {4}, duration {5} ms, coordinates count {6}", GetDescriptionForTimeOffset(this.Gestures.First().TimeOffset), "{0}", GetDescriptionForPoint(this.Gestures.First().X, this.Gestures.First().Y), "{1}", GetDescriptionForPoint(this.Gestures.Last().X, this.Gestures.Last().Y), (int)(this.Gestures.Last().TimeOffset - this.Gestures.First().TimeOffset), this.Gestures.Count);
        }

        /// <summary>
        /// Short description
        /// </summary>
        public override string DescriptionShort
        {
            get { return String.Format(GetDescriptionCommon(), GetShortName(this.Gestures.First().ElementName), GetShortName(this.Gestures.Last().ElementName)); }

        }

        /// <summary>
        /// Long description
        /// </summary>
        public override string DescriptionLong
        {
            get { return String.Format(GetDescriptionCommon(), this.Gestures.First().ElementName, this.Gestures.Last().ElementName) + " PageName:" + this.PageName; }
        }

        /// <summary>
        /// Returrn gestures recorded in form of list of UserActionGesturePoints.
        /// </summary>
        public List<UserActionGesturePoint> Gestures
        {
            get { return this.gestures; }
            set { this.gestures = value; }
        }

        /// <summary>
        /// Returns list of serialized gestures.
        /// </summary>
        public List<string> GesturesAsString
        {
            get
            {
                // The points are persisted through this list of strings rather than through
                // Gestures, which GetProperties does not list.
                return SerializeList<UserActionGesturePoint>(this.Gestures);
            }
            set
            {
                // The setter replaces the whole point list with the deserialized one; existing
                // points are not merged into it.
                this.Gestures = DeserializeList<UserActionGesturePoint>(value);
            }
        }

        /// <summary>
        /// Get all bases that this action supports.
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
        /// Returns list of type's properties.
        /// </summary>
        protected override IList<string> GetProperties()
        {
            // Only PopupIndex and GesturesAsString are added. The gesture's time comes back with
            // the points, so it needs no entry of its own.
            IList<string> properties = base.GetProperties();
            properties.Add("PopupIndex");
            properties.Add("GesturesAsString");
            return properties;
        }


    }
}
