/*
 * Page response extended with setup values for playback: a minimum pan distance and the screen
 * resolution in X and Y. Besides the empty constructor it can be built from an existing page
 * response, copying that page's fields onto the new object, and GetProperties appends its three
 * extra names after the page's own.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;


using System.Collections.Generic;

namespace nokia.test.applicationtestlib.Playback
{
    [DataContract(Name = "ResponseFromPhoneApplicationInitializationData", Namespace = "http://www.vendor.example/UITestManager")]
    public class ResponseFromPhoneApplicationInitializationData : ResponseFromPhoneApplicationPageGeneral
    {

        private int _minimumPanDistance;

        private int _screenResolutionX;

        private int _screenResolutionY;

        public ResponseFromPhoneApplicationInitializationData()
            : base()
        {

        }

        /// <summary>
        /// Copies the page with a minimum pan distance of 0.
        /// </summary>
        public ResponseFromPhoneApplicationInitializationData(ResponseFromPhoneApplicationPageGeneral pageGeneral)
            : this(pageGeneral, 0)
        {
        }

        /// <summary>
        /// The menu lists pass through their typed views: the getters rebuild objects from the
        /// stored strings and the setters write fresh string lists, so this object does not share
        /// its list instances with pageGeneral. Fields not assigned here, including
        /// ScreenResolutionX and ScreenResolutionY, keep their defaults. A null pageGeneral throws
        /// NullReferenceException on the first assignment.
        /// </summary>
        public ResponseFromPhoneApplicationInitializationData(ResponseFromPhoneApplicationPageGeneral pageGeneral, int minimumPanDistance)
            : base()
        {
            ApplicationBarMode = pageGeneral.ApplicationBarMode;
            ApplicationMenuButtons = pageGeneral.ApplicationMenuButtons;
            ApplicationMenuItems = pageGeneral.ApplicationMenuItems;
            IsApplicationMenuBarVisible = pageGeneral.IsApplicationMenuBarVisible;
            OriginalRequest = pageGeneral.OriginalRequest;
            PageOrientation = pageGeneral.PageOrientation;
            RequestIdentifier = pageGeneral.RequestIdentifier;
            JPEGScreenshotPath = pageGeneral.JPEGScreenshotPath;
            JPEGScreenshotData = pageGeneral.JPEGScreenshotData;
            MinimumPanDistance = minimumPanDistance;
        }

        public int MinimumPanDistance
        {
            get { return this._minimumPanDistance; }
            set { this._minimumPanDistance = value; }
        }

        public int ScreenResolutionX
        {
            get { return this._screenResolutionX; }
            set { this._screenResolutionX = value; }
        }

        public int ScreenResolutionY
        {
            get { return this._screenResolutionY; }
            set { this._screenResolutionY = value; }
        }
        
        protected override IList<string> GetProperties()
        {
            IList<string> retVal = base.GetProperties();
            retVal.Add("MinimumPanDistance");
            retVal.Add("ScreenResolutionX");
            retVal.Add("ScreenResolutionY");
            return retVal;
        }

    }
}
