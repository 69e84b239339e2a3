

namespace CyvoTro
{
    /// <summary>
    /// App-wide settings and option lists.
    /// </summary>
    public static class Constants
    {
        public enum TErrorType { LOGIN , HISTORY , SIGN_UP, PLACES , SCHEDULE , ASSETS, FIRST_RUN, DEFAULT};
        public enum TScheduleCategory {EVERYDAY , WEEKENDS , WEEKDAYS , OTHERS};
        /// <summary>
        /// Locating tap count is kept between these bounds, 1 to 4.
        /// </summary>
        public static readonly int MAX_LOCATING_TAPCOUNT =4;
        public static readonly int MIN_LOCATING_TAPCOUNT = 1;
		public const string SignUpType = "WINDOWS_MOBILE_DEVICE_APP";
        public static readonly int ASSETS_IMAGE_SIZE =60;
        public static readonly int ASSET_LOCATING_NEXT_CALL_DELAY=10;
        public static readonly double DistanceThreshold = 500;
        public static readonly bool useHttpClientRequests = true;

        public enum ColorType { DARK_MEGENTA, PURPLE, DARK_ORANGE, DARK_RED, GREEN , DEFAULT};
        public enum HaloWidth { THICK, THIN}
        public enum PlacesOverlayType { ADD_HERE_PLACE_ICON , PLACE_ICON};

        public enum BarType { TOP, BOTTOM};

        public enum MapShapeOptions {  MAP_SHAPES_WITH_CLICK , MAP_SHAPES_WITH_CLICK_AND_SHADOW , MAP_SHAPES_WO_CLICK_WO_SHADOW};
        public enum MapViewType { MAP_AERIAL_VIEW, MAP_HYBIRD_VIEW, MAP_TERRIAN_VIEW, MAP_ROAD_VIEW, MAP_BIRDS_EYE, MAP_PREVIOUS_STATE , NONE};
		
		/// <summary>
		/// Explicit values keep these toast ids distinct from the default 0-based enum numbering.
		/// </summary>
		public enum TWP8ToastType {TOAST_LOCATE_SUCCESS = 240519,TOAST_LOCATE_FAILED = 240520,TOAST_DEFAULT = 240521};
		
        public enum PasswordPrompt { EVERTIME , ONCE_PER_DAY , NEVER , NONE};

        public enum FamilyMapEventType
        {
            APP_FIRST_TIME_LAUNCH,
            RETURNING_WITHIN_60_MINUTE,
            RETURNING_WITHIN_DAY,
            RETURNING_AFTER_MANY_DAY,
            RETURNING_AFTER_FIVE_DAYS,
            FAMILYMAP_DEFAULT_EVENT,
            ENONE
        };
        public enum ServerCallStatus { ESuccessCall, EFailedCall, ECompleteCall , ENone}
        /// <summary>
        /// PlaceHolderIcon is 4 and None is 5, while HistoryPage, Places and Schedule take 1 to 3
        /// after MainPage = 0.
        /// </summary>
        public enum PageType { PlaceHolderIcon = 4, MainPage = 0, HistoryPage, Places, Schedule ,None = 5 };

        /// <summary>
        /// Left empty here.
        /// </summary>
        public static readonly string LOCATE_URL = "";
        public static readonly string CARRIER_STRING = "";

        public const string UNKNOWN_ADDRESS = "unknown address";
        
    }

  

}
