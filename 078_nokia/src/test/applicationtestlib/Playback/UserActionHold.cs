using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using nokia.test.applicationtestlib.Enums;

namespace nokia.test.applicationtestlib.Playback
{
    /// <summary>
    /// Record of Hold (LongTap) UserAction
    /// </summary>
    [DataContract(Namespace = "http://schemas.example/UITestManager", Name = "UserActionHold")]
    public class UserActionHold : UserActionBase, IPointBaseRecorderItem
    {
        #region Members

        double coordinateX;
        double coordinateY;
        string elementName;
        double internalCoordinateX;
        double internalCoordinateY;
        int? popupIndex;
        double holdMilliseconds;

        #endregion //Members

        /// <summary>
        /// Default cosntructor
        /// </summary>
        public UserActionHold()
        {
        }

        /// <summary>
        /// Short constructor for UserActionHold
        /// </summary>
        public UserActionHold(double coordinateX, double coordinateY, double holdMillisecond)
            : this(coordinateX, coordinateY, string.Empty, 0f, 0f, null, holdMillisecond, 0, DeviceOrientationEnum.Portrait, TargetBy.NotApplicable, String.Empty, ContextType.Unknown)
        {
            
        }

        /// <summary>
        /// Full constructor. The short constructor feeds it an empty element name, zero internal
        /// coordinates, no popup, zero time offset, portrait orientation and
        /// TargetBy.NotApplicable. It passes ContextType.Unknown rather than the TestedApplication
        /// default used here.
        /// </summary>
        public UserActionHold(double coordinateX, double coordinateY, string elementName, double internalCoordinateX, double internalCoordinateY,
          int? popupIndex, double holdMilliseconds, double timeOffset, DeviceOrientationEnum pageOrientation, TargetBy targetCoordinatesBy, string pageName, ContextType contextType = ContextType.TestedApplication)
            : base(timeOffset, pageOrientation, targetCoordinatesBy, pageName, contextType)
        {
            this.CoordinateX = coordinateX;
            this.CoordinateY = coordinateY;
            this.ElementName = elementName;
            this.InternalCoordinateX = internalCoordinateX;
            this.InternalCoordinateY = internalCoordinateY;
            this.PopupIndex = popupIndex;
            // Stored as given; a zero or negative hold time is not rejected here.
            this.HoldMilliseconds = holdMilliseconds;
        }

        /// <summary>
        /// Absolute X coordinate of the tap point within test.
        /// </summary>
        public double CoordinateX
        {
            get { return this.coordinateX; }
            set { this.coordinateX = value; }
        }


        /// <summary>
        /// Absolute Y coordinate of the tap point within test.
        /// </summary>
        public double CoordinateY
        {
            get { return this.coordinateY; }
            set { this.coordinateY = value; }
        }

        /// <summary>
        /// Name of the element on which the hold was performed.
        /// </summary>
        public string ElementName
        {
            get { return this.elementName; }
            set { this.elementName = value; }
        }

        /// <summary>
        /// Relative internal X coordinate of the tap point.
        /// </summary>
        public double InternalCoordinateX
        {
            get { return this.internalCoordinateX; }
            set { this.internalCoordinateX = value; }
        }

        /// <summary>
        /// Relative internal Y coordinate of the tap point.
        /// </summary>
        public double InternalCoordinateY
        {
            get { return this.internalCoordinateY; }
            set { this.internalCoordinateY = value; }
        }

        /// <summary>
        /// Index of the Popup in which was the hold performed
        /// </summary>
        public int? PopupIndex
        {
            get { return this.popupIndex; }
            set { this.popupIndex = value; }
        }

        /// <summary>
        /// How long should hold last
        /// </summary>
        public double HoldMilliseconds
        {
            get { return this.holdMilliseconds; }
            set { this.holdMilliseconds = value; }
        }

        private string GetDescriptionCommon()
        {
            // Only {1} is filled with the literal "{0}", which stays as a slot for the element
            // name until DescriptionShort or DescriptionLong fills it. HoldMilliseconds is printed
            // as a double without truncation, so 500.5 gives "for 500.5 ms", using the current
            // culture's decimal separator.
            return String.Format("{0} Hold {1} {2} for {3} ms", GetDescriptionForTimeOffset(this.TimeOffset), "{0}", GetDescriptionForPoint(this.CoordinateX, this.CoordinateY), this.HoldMilliseconds);
        }

        /// <summary>
        /// Short description
        /// </summary>
        public override string DescriptionShort
        {
            get { return String.Format(GetDescriptionCommon(), GetShortName(this.ElementName)); }
        }

        /// <summary>
        /// Long description
        /// </summary>
        public override string DescriptionLong
        {
            // The page name is concatenated after formatting, so it is not parsed for slots. A
            // null element name appears as empty text.
            get { return String.Format(GetDescriptionCommon(), this.ElementName) + " PageName:" + this.PageName; }
        }

        /// <summary>
        /// Get all bases that this action supports.
        /// </summary>
        public override IEnumerable<TargetBy> ApplicableTargetsBy
        {
            get
            {
                // Each enumeration yields these three in the same order.
                yield return TargetBy.Unknown;
                yield return TargetBy.Coordinates;
                yield return TargetBy.NameAndCoord;
            }
        }


        /// <summary>
        /// Returns list of tyoe's properties
        /// </summary>
        protected override IList<string> GetProperties()
        {
            // Base properties come first, then this type's in declaration order. The names are
            // strings and must be kept in step with the property names by hand.
            IList<string> properties = base.GetProperties();
            properties.Add("CoordinateX");
            properties.Add("CoordinateY");
            properties.Add("ElementName");
            properties.Add("InternalCoordinateX");
            properties.Add("InternalCoordinateY");
            properties.Add("PopupIndex");
            properties.Add("HoldMilliseconds");
            return properties;
        }
    }
}
