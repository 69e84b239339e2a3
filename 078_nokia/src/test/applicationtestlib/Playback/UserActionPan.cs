/*
 * Holds one recorded pan (drag) from a start point to an end point, with optional popup index and
 * duration. Each end keeps absolute coordinates, an element name and relative internal
 * coordinates. Descriptions are built in two passes: GetDescriptionCommon formats everything but
 * the element names and leaves {0} and {1} placeholders, which DescriptionShort and
 * DescriptionLong then fill with short or full names. GetProperties adds this type's property
 * names to the list the base type returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using nokia.test.applicationtestlib.Enums;

namespace nokia.test.applicationtestlib.Playback
{
    /// <summary>
    /// Record of Pan (Drag) UserAction
    /// </summary>
    [DataContract(Namespace = "http://schemas.example/UITestManager", Name = "UserActionPan")]
    public class UserActionPan : UserActionBase
    {
        #region Members

        /// <summary>
        /// Start-point state: absolute coordinates, element name and relative internal coordinates.
        /// The end-point fields below repeat the same five values in the same order.
        /// </summary>
        double startCoordinateX;
        double startCoordinateY;
        string startElementName;
        double internalStartCoordinateX;
        double internalStartCoordinateY;
        double endCoordinateX;
        double endCoordinateY;
        string endElementName;
        double internalEndCoordinateX;
        double internalEndCoordinateY;
        /// <summary>
        /// Nullable so that no popup can be told apart from popup index 0; the short constructor
        /// passes null.
        /// </summary>
        int? popupIndex;
        /// <summary>
        /// Shown in descriptions as whole milliseconds, because GetDescriptionCommon casts it to
        /// int, which truncates toward zero (250.9 becomes 250).
        /// </summary>
        double duration;

        #endregion

        /// <summary>
        /// Default cosntructor
        /// </summary>
        public UserActionPan()
        {
        }

        /// <summary>
        /// Short constructor for creation of UserActionPan
        /// </summary>
        public UserActionPan(double startCoordinateX, double startCoordinateY,
         double endCoordinateX, double endCoordinateY, double duration)
            : this(startCoordinateX, startCoordinateY, string.Empty, 0f, 0f, endCoordinateX, endCoordinateY, string.Empty, 0f, 0f, null, duration, 0, DeviceOrientationEnum.Portrait, TargetBy.NotApplicable, string.Empty)
        {
        }

        /// <summary>
        /// Full constructor. The short constructor forwards here with empty element names, zero
        /// internal coordinates, a null popup index, time offset 0, Portrait,
        /// TargetBy.NotApplicable and an empty page name. It passes no contextType, so that call
        /// gets the TestedApplication default.
        /// </summary>
        public UserActionPan(double startCoordinateX, double startCoordinateY, string startElementName, double internalStartCoordinateX, double internalStartCoordinateY,
          double endCoordinateX, double endCoordinateY, string endElementName, double internalEndCoordinateX, double internalEndCoordinateY,
          int? popupIndex, double duration, double timeOffset, DeviceOrientationEnum pageOrientation, TargetBy targetCoordinatesBy, string pageName, ContextType contextType = ContextType.TestedApplication)
            : base(timeOffset, pageOrientation, targetCoordinatesBy, pageName, contextType)
        {
            // Each value goes through its property setter, and each setter only stores the value,
            // so the order of these assignments does not matter.
            this.StartCoordinateX = startCoordinateX;
            this.StartCoordinateY = startCoordinateY;
            this.StartElementName = startElementName;
            this.InternalStartCoordinateX = internalStartCoordinateX;
            this.InternalStartCoordinateY = internalStartCoordinateY;
            this.EndCoordinateX = endCoordinateX;
            this.EndCoordinateY = endCoordinateY;
            this.EndElementName = endElementName;
            this.InternalEndCoordinateX = internalEndCoordinateX;
            this.InternalEndCoordinateY = internalEndCoordinateY;
            this.PopupIndex = popupIndex;
            this.Duration = duration;
        }

        /// <summary>
        /// Start coordinate X
        /// </summary>
        public double StartCoordinateX
        {
            get { return this.startCoordinateX; }
            set { this.startCoordinateX = value; }
        }

        /// <summary>
        /// Start Coordinate Y
        /// </summary>
        public double StartCoordinateY
        {
            get { return this.startCoordinateY; }
            set { this.startCoordinateY = value; }
        }

        /// <summary>
        /// Start Element Name
        /// </summary>
        public string StartElementName
        {
            get { return this.startElementName; }
            set { this.startElementName = value; }
        }

        /// <summary>
        /// Relative internal X coordinate of the start point.
        /// </summary>
        public double InternalStartCoordinateX
        {
            get { return this.internalStartCoordinateX; }
            set { this.internalStartCoordinateX = value; }
        }

        /// <summary>
        /// Relative internal Y coordinate of the start point.
        /// </summary>
        public double InternalStartCoordinateY
        {
            get { return this.internalStartCoordinateY; }
            set { this.internalStartCoordinateY = value; }
        }

        /// <summary>
        /// End coordinate X
        /// </summary>
        public double EndCoordinateX
        {
            get { return this.endCoordinateX; }
            set { this.endCoordinateX = value; }
        }

        /// <summary>
        /// End coordinate Y
        /// </summary>
        public double EndCoordinateY
        {
            get { return this.endCoordinateY; }
            set { this.endCoordinateY = value; }
        }

        /// <summary>
        /// Name of the element on which the pan ended.
        /// </summary>
        public string EndElementName
        {
            get { return this.endElementName; }
            set { this.endElementName = value; }
        }

        /// <summary>
        /// Relative internal X coordinate of the end point.
        /// </summary>
        public double InternalEndCoordinateX
        {
            get { return this.internalEndCoordinateX; }
            set { this.internalEndCoordinateX = value; }
        }

        /// <summary>
        /// Relative internal Y coordinate of the end point.
        /// </summary>
        public double InternalEndCoordinateY
        {
            get { return this.internalEndCoordinateY; }
            set { this.internalEndCoordinateY = value; }
        }

        /// <summary>
        /// Index of the Popup in which was the pan performed
        /// </summary>
        public int? PopupIndex
        {
            get { return this.popupIndex; }
            set { this.popupIndex = value; }
        }

        /// <summary>
        /// How long the pan was performed
        /// </summary>
        public double Duration
        {
            get { return this.duration; }
            set { this.duration = value; }
        }

        /// <summary>
        /// The literal strings "{0}" and "{1}" are passed as format arguments, so the result still
        /// contains those two placeholders where the start and end element names belong. With start
        /// (10,20), end (30,40) and Duration 250.9, the result is the time-offset text, then "Pan
        /// from {0}", the start point text, "to {1}", the end point text, and "duration 250 ms".
        /// </summary>
        private string GetDescriptionCommon()
        {
            // Only Duration is cast to int; the point and time-offset texts come already formatted
            // from the base helpers.
            return String.Format("{0} Pan from {1} {2} to {3} {4}, duration {5} ms", GetDescriptionForTimeOffset(this.TimeOffset), "{0}", GetDescriptionForPoint(this.StartCoordinateX, this.StartCoordinateY), "{1}", GetDescriptionForPoint(this.EndCoordinateX, this.EndCoordinateY), (int)this.Duration);
        }

        /// <summary>
        /// Short description
        /// </summary>
        public override string DescriptionShort
        {
            // Second formatting pass: GetShortName turns each element name into a shorter form,
            // and those fill {0} (start) and {1} (end).
            get { return String.Format(GetDescriptionCommon(), GetShortName(this.StartElementName), GetShortName(this.EndElementName)); }
        }

        /// <summary>
        /// Long description
        /// </summary>
        public override string DescriptionLong
        {
            // Same second pass, but with the full element names, and " PageName:" plus the page
            // name added after the formatted text.
            get { return String.Format(GetDescriptionCommon(), this.StartElementName, this.EndElementName) + " PageName:" + this.PageName; }
        }

        /// <summary>
        /// Get all bases that this action supports.
        /// </summary>
        public override IEnumerable<TargetBy> ApplicableTargetsBy
        {
            // An iterator, so the three values are produced lazily each time the property is
            // enumerated.
            get
            {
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
            // Starts from the base type's list and appends to it, so the base names stay first and
            // these twelve follow in declaration order.
            IList<string> properties = base.GetProperties();
            // Start-point names, in the same order as the fields.
            properties.Add("StartCoordinateX");
            properties.Add("StartCoordinateY");
            properties.Add("StartElementName");
            properties.Add("InternalStartCoordinateX");
            properties.Add("InternalStartCoordinateY");
            // End-point names, mirroring the five start-point entries.
            properties.Add("EndCoordinateX");
            properties.Add("EndCoordinateY");
            properties.Add("EndElementName");
            properties.Add("InternalEndCoordinateX");
            properties.Add("InternalEndCoordinateY");
            // PopupIndex and Duration close the list.
            properties.Add("PopupIndex");
            properties.Add("Duration");
            return properties;
        }
    }
}
