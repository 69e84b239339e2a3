/*
 * Response describing the state of an application page on the phone: the application bar's buttons
 * and menu items, whether the bar is visible or its menu expanded, the bar's screen rectangle,
 * page orientation, bar mode and a JPEG screenshot given as a path and as Base64 data. Buttons,
 * menu items and the rectangle are stored as strings, and typed properties convert between those
 * strings and objects on every access, so only the string forms appear in GetProperties. Equals
 * compares the fields one by one and treats the two menu lists as unordered. The nested
 * AppBarScreenPosition turns the rectangle into and out of "x;y;width;height" text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;


using System.Collections.Generic;
using System.Globalization;
using nokia.test.applicationtestlib.Enums;

namespace nokia.test.applicationtestlib.Playback
{

    /// <summary>
    /// This KnownType entry lets a DataContractSerializer read
    /// ResponseFromPhoneApplicationInitializationData where this type is declared.
    /// </summary>
    [DataContract(Name = "ResponseFromPhoneApplicationPageGeneral", Namespace = "http://www.vendor.example/UITestManager")]
    [KnownType(typeof(ResponseFromPhoneApplicationInitializationData))]
    public class ResponseFromPhoneApplicationPageGeneral : ResponseFromPhoneBase, IEquatable<ResponseFromPhoneApplicationPageGeneral>
    {

        /// <summary>
        /// Each entry is the text a button wrote through WriteAsText; ApplicationMenuButtons parses
        /// them back.
        /// </summary>
        private List<string> _applicationMenuButtons;
        private List<string> _applicationMenuItems;
        private bool _isApplicationMenuBarVisible;
        private bool _isApplicationMenuBarMenuIsExpanded;
        /// <summary>
        /// Stored as "x;y;width;height", the form AppBarScreenPosition parses and writes.
        /// </summary>
        private string _applicationMenuBarScreenPostion;
        private DeviceOrientationEnum _pageOrientation;
        private string _jPEGScreenshotPath;
        private string _jPEGScreenshotData;
        private string _applicationBarMode;

        /// <summary>
        /// Both lists start empty so the typed getters and Equals can enumerate them before
        /// anything is assigned.
        /// </summary>
        public ResponseFromPhoneApplicationPageGeneral()
            : base()
        {
            ApplicationMenuButtonsAsString = new List<string>();
            ApplicationMenuItemsAsString = new List<string>();
        }

        public List<string> ApplicationMenuButtonsAsString
        {
            get { return this._applicationMenuButtons; }
            set { this._applicationMenuButtons = value; }
        }

        public List<ResponseFromPhoneApplicationBarButton> ApplicationMenuButtons
        {
            get
            {
                // Builds a new list on each call by parsing every stored string with
                // CreateInstance; an entry that does not yield a bar button becomes null through
                // the as cast. Changing the returned list or its items leaves the stored strings
                // as they were, so edits must be assigned back.
                List<ResponseFromPhoneApplicationBarButton> appmenu = new List<ResponseFromPhoneApplicationBarButton>();
                foreach (string item in this.ApplicationMenuButtonsAsString)
                {
                    appmenu.Add(CreateInstance(item) as ResponseFromPhoneApplicationBarButton);
                }
                return appmenu;
            }
            set
            {
                // Each button writes itself into its own StringBuilder, and the resulting list
                // replaces the stored one rather than being merged into it; a null value throws
                // when the foreach starts.
                List<string> appmenu = new List<string>();                
                foreach (ResponseFromPhoneApplicationBarButton item in value)
                {
                    StringBuilder itembuilder=new StringBuilder();
                    item.WriteAsText(itembuilder);
                    appmenu.Add(itembuilder.ToString());
                }
                this.ApplicationMenuButtonsAsString = appmenu;
            }
        }

        public List<string> ApplicationMenuItemsAsString
        {
            get { return this._applicationMenuItems; }
            set { this._applicationMenuItems = value; }
        }

        public List<ResponseFromPhoneApplicationBarMenuItem> ApplicationMenuItems
        {
            get
            {
                // Same round trip as ApplicationMenuButtons: a fresh list parsed on each call,
                // null entries for strings that are not menu items, and edits kept only when
                // assigned back.
                List<ResponseFromPhoneApplicationBarMenuItem> appmenu = new List<ResponseFromPhoneApplicationBarMenuItem>();
                foreach (string item in this.ApplicationMenuItemsAsString)
                {
                    appmenu.Add(CreateInstance(item) as ResponseFromPhoneApplicationBarMenuItem);
                }
                return appmenu;
            }
            set
            {
                List<string> appmenus = new List<string>();
                foreach (ResponseFromPhoneApplicationBarMenuItem item in value)
                {
                    StringBuilder itembuilder=new StringBuilder();
                    item.WriteAsText(itembuilder);
                    appmenus.Add(itembuilder.ToString());
                }
                this.ApplicationMenuItemsAsString = appmenus;
            }
        }

        public bool IsApplicationMenuBarVisible
        {
            get { return this._isApplicationMenuBarVisible; }
            set { this._isApplicationMenuBarVisible = value; }
        }

        public bool IsApplicationMenuBarMenuIsExpanded
        {
            get { return this._isApplicationMenuBarMenuIsExpanded; }
            set { this._isApplicationMenuBarMenuIsExpanded = value; }
        }

        public string ApplicationMenuBarScreenPostionAsString
        {
            get { return this._applicationMenuBarScreenPostion; }
            set { this._applicationMenuBarScreenPostion = value; }
        }

        public AppBarScreenPosition ApplicationMenuBarScreenPostion
        {
            // Parsed again on each read; a null or empty string gives a position of all zeros
            // because the parsing constructor returns before setting anything. Setting null throws
            // NullReferenceException.
            get { return new AppBarScreenPosition(ApplicationMenuBarScreenPostionAsString); }
            set { ApplicationMenuBarScreenPostionAsString = value.SerializeToString(); }
        }

        public DeviceOrientationEnum PageOrientation
        {
            get { return this._pageOrientation; }
            set { this._pageOrientation = value; }
        }

        public string JPEGScreenshotPath
        {
            get { return this._jPEGScreenshotPath; }
            set { this._jPEGScreenshotPath = value; }
        }

        public string JPEGScreenshotData
        {
            get { return this._jPEGScreenshotData; }
            set { this._jPEGScreenshotData = value; }
        }

        public void SetDataFromJPEGScreenshotDataFromBinaryData(byte[] binaryData)
        {
            // Stores the bytes as Base64; GetBinaryDataFromJPEGScreenshotData reverses it.
            JPEGScreenshotData = Convert.ToBase64String(binaryData);
        }

        public byte[] GetBinaryDataFromJPEGScreenshotData()
        {
            // A null JPEGScreenshotData makes FromBase64String throw ArgumentNullException, and
            // text that is not Base64 throws FormatException.
            return Convert.FromBase64String(JPEGScreenshotData);
        }

        public string ApplicationBarMode
        {
            get { return this._applicationBarMode; }
            set { this._applicationBarMode = value; }
        }


        protected override IList<string> GetProperties()
        {
            IList<string> retVal = base.GetProperties();
            // The string forms are listed, not the typed views built from them.
            retVal.Add("ApplicationMenuButtonsAsString");
            retVal.Add("ApplicationMenuItemsAsString");
            retVal.Add("ApplicationMenuBarScreenPostionAsString");
            retVal.Add("IsApplicationMenuBarVisible");
            retVal.Add("IsApplicationMenuBarMenuIsExpanded");
            retVal.Add("PageOrientation");
            retVal.Add("JPEGScreenshotPath");
            retVal.Add("JPEGScreenshotData");
            retVal.Add("ApplicationBarMode");
            return retVal;
        }

        /// <summary>
        /// Returns false at the first field that differs and true only when every checked field
        /// matches; null is never equal. String fields are compared with ordinal ==.
        /// </summary>
        public bool Equals(ResponseFromPhoneApplicationPageGeneral other)
        {
            if (other == null)
            {
                return false;
            }
            if (ApplicationBarMode != other.ApplicationBarMode)
            {
                return false;
            }
            if (ApplicationMenuBarScreenPostionAsString != other.ApplicationMenuBarScreenPostionAsString)
            {
                return false;
            }
            // Both lists are sorted ordinally before SequenceEqual, so ["B","A"] equals ["A","B"],
            // while counts still matter: ["A","A"] differs from ["A"].
            if (!ApplicationMenuButtonsAsString.OrderBy(s => s, StringComparer.Ordinal).SequenceEqual(other.ApplicationMenuButtonsAsString.OrderBy(s => s, StringComparer.Ordinal)))
            {
                return false;
            }
            if (!ApplicationMenuItemsAsString.OrderBy(s => s, StringComparer.Ordinal).SequenceEqual(other.ApplicationMenuItemsAsString.OrderBy(s => s, StringComparer.Ordinal)))
            {
                return false;
            }
            if (Command != other.Command)
            {
                return false;
            }
            if (!IsApplicationMenuBarMenuIsExpanded.Equals(other.IsApplicationMenuBarMenuIsExpanded))
            {
                return false;
            }
            if (!IsApplicationMenuBarVisible.Equals(other.IsApplicationMenuBarVisible))
            {
                return false;
            }
            if (JPEGScreenshotData != other.JPEGScreenshotData)
            {
                return false;
            }
            if (JPEGScreenshotPath != other.JPEGScreenshotPath)
            {
                return false;
            }
            if (!PageOrientation.Equals(other.PageOrientation))
            {
                return false;
            }
            if (RequestIdentifier != other.RequestIdentifier)
            {
                return false;
            }
            if (ApplicationBarMode != other.ApplicationBarMode)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rectangle of the application bar as four integers, with a text form that puts SEPARATOR
        /// between them.
        /// </summary>
        public class AppBarScreenPosition
        {
            const char SEPARATOR = ';';
            /// <summary>
            /// Null or empty input leaves all four values at 0. Otherwise the text is split on ';'
            /// and the first four parts are parsed with the invariant culture: "10;20;480;72" gives
            /// X 10, Y 20, width 480, height 72. Fewer than four parts throws
            /// IndexOutOfRangeException, a non-integer part throws FormatException, and parts after
            /// the fourth are ignored.
            /// </summary>
            internal AppBarScreenPosition(string applicationMenuBarScreenPostion)
            {
                if (string.IsNullOrEmpty(applicationMenuBarScreenPostion))
                {
                    return;
                }
                string[] values = applicationMenuBarScreenPostion.Split(new char[] { SEPARATOR });
                this.PositionX = int.Parse(values[0], CultureInfo.InvariantCulture);
                this.PositionY = int.Parse(values[1], CultureInfo.InvariantCulture);
                this.Width = int.Parse(values[2], CultureInfo.InvariantCulture);
                this.Height = int.Parse(values[3], CultureInfo.InvariantCulture);
            }

            public AppBarScreenPosition(int positionX, int positionY, int width, int height)
            {
                this.PositionX = positionX;
                this.PositionY = positionY;
                this.Width = width;
                this.Height = height;
            }

            int _positionX;
            public int PositionX
            {
                get { return this._positionX; }
                set { this._positionX = value; }
            }

            int _positionY;

            public int PositionY
            {
                get { return this._positionY; }
                set { this._positionY = value; }
            }

            int _width;

            public int Width
            {
                get { return this._width; }
                set { this._width = value; }
            }

            int _height;

            public int Height
            {
                get { return this._height; }
                set { this._height = value; }
            }

            internal string SerializeToString()
            {
                // Index 4 in the format string is SEPARATOR, placed between the four values, so X
                // 10, Y 20, width 480, height 72 gives "10;20;480;72", which the string
                // constructor reads back.
                return string.Format("{0}{4}{1}{4}{2}{4}{3}", PositionX, PositionY, Width, Height, SEPARATOR);
            }
        }
    }
}
