

/*
 * Holds the app-wide enums and read-only settings that other classes compare against. Many enums
 * declare alias names set equal to earlier members, so an alias and its target are the same value
 * and test equal. A member without an initializer that follows an alias continues counting from
 * the alias's value. LOCATE_URL is read from the environment once, when the class is first used.
 */
namespace CyvoTro
{
    public static class Constants
    {
        public enum TErrorType { LOGIN , HISTORY , SIGN_UP, PLACES , SCHEDULE , ASSETS, FIRST_RUN, DEFAULT};
        public enum TScheduleCategory {EVERYDAY , WEEKENDS , WEEKDAYS , OTHERS};
        /// <summary>
        /// Together with the next field this sets an inclusive tap-count range of 1 to 4.
        /// </summary>
        public static readonly int MAX_LOCATING_TAPCOUNT =4;
        public static readonly int MIN_LOCATING_TAPCOUNT = 1;
		public const string SignUpType = "WINDOWS_MOBILE_DEVICE_APP";
        public static readonly int ASSETS_IMAGE_SIZE =60;
        public static readonly int ASSET_LOCATING_NEXT_CALL_DELAY=10;
        public static readonly double DistanceThreshold = 500;
        public static readonly bool useHttpClientRequests = true;

        public enum ColorType { DARK_MEGENTA, PURPLE, DARK_ORANGE, DARK_RED, GREEN , DEFAULT};
        /// <summary>
        /// Thick and bold equal THICK (0), and normal equals THIN (1). When values are shared,
        /// which name Enum.ToString returns is not guaranteed.
        /// </summary>
        public enum HaloWidth { THICK, THIN, Thick = THICK, bold = THICK, normal = THIN}
        /// <summary>
        /// Landmark equals PLACE_ICON (1), so the members after it continue from there: NormalPlace
        /// is 2, Blank 3 and None 4.
        /// </summary>
        public enum PlacesOverlayType { ADD_HERE_PLACE_ICON , PLACE_ICON, Landmark = PLACE_ICON, NormalPlace, Blank, None};

        public enum BarType { TOP, BOTTOM};

        public enum MapShapeOptions {  MAP_SHAPES_WITH_CLICK , MAP_SHAPES_WITH_CLICK_AND_SHADOW , MAP_SHAPES_WO_CLICK_WO_SHADOW};
        /// <summary>
        /// The seven primary members are 0 to 6 (NONE is 6). Every later name is an alias and adds
        /// no new value.
        /// </summary>
        public enum MapViewType { MAP_AERIAL_VIEW, MAP_HYBIRD_VIEW, MAP_TERRIAN_VIEW, MAP_ROAD_VIEW, MAP_BIRDS_EYE, MAP_PREVIOUS_STATE , NONE,
            AERIAL = MAP_AERIAL_VIEW, Aerial = MAP_AERIAL_VIEW, ESatelliteView = MAP_AERIAL_VIEW,
            HYBIRD = MAP_HYBIRD_VIEW, Hybrid = MAP_HYBIRD_VIEW, EHybirdView = MAP_HYBIRD_VIEW,
            TERRIAN = MAP_TERRIAN_VIEW, Terrain = MAP_TERRIAN_VIEW, ETerrainView = MAP_TERRIAN_VIEW,
            ROAD = MAP_ROAD_VIEW, Road = MAP_ROAD_VIEW, EStandardView = MAP_ROAD_VIEW, None = NONE};
		
		/// <summary>
		/// None equals TOAST_DEFAULT (240521), so NEW_LOCATION becomes 240522 and
		/// NavigateToLocateFriends 240523.
		/// </summary>
		public enum TWP8ToastType {TOAST_LOCATE_SUCCESS = 240519,TOAST_LOCATE_FAILED = 240520,TOAST_DEFAULT = 240521,
			LocationSuccess = TOAST_LOCATE_SUCCESS, LocationFailure = TOAST_LOCATE_FAILED, None = TOAST_DEFAULT, NEW_LOCATION, NavigateToLocateFriends};
		
        /// <summary>
        /// None equals NONE (3), so PT_DAYS_15 becomes 4 and PT_DAYS_30 becomes 5.
        /// </summary>
        public enum PasswordPrompt { EVERTIME , ONCE_PER_DAY , NEVER , NONE,
            EPromptAlwaysOnLaunch = EVERTIME, EPromptOnsceADay = ONCE_PER_DAY, Never = NEVER, PT_NEVER = NEVER, None = NONE, PT_DAYS_15, PT_DAYS_30};

        /// <summary>
        /// NONE equals ENONE (6), so the two members after it become RENAME_NOTIFICATION 7 and
        /// REFRESH_SIZE_CIRCLE 8.
        /// </summary>
        public enum FamilyMapEventType
        {
            APP_FIRST_TIME_LAUNCH,
            RETURNING_WITHIN_60_MINUTE,
            RETURNING_WITHIN_DAY,
            RETURNING_AFTER_MANY_DAY,
            RETURNING_AFTER_FIVE_DAYS,
            FAMILYMAP_DEFAULT_EVENT,
            ENONE,
            FIRST_LAUNCH = APP_FIRST_TIME_LAUNCH,
            LESS_THAN_1_HR = RETURNING_WITHIN_60_MINUTE,
            LASTTIME_WITHIN_ONE_DAY = RETURNING_WITHIN_DAY,
            OUT_OF_DATE = RETURNING_AFTER_MANY_DAY,
            NONE = ENONE,
            RENAME_NOTIFICATION,
            REFRESH_SIZE_CIRCLE
        };
        /// <summary>
        /// The pages read a call's outcome as ECompeleted (or SUCCESS) against EFailed, the state
        /// LoggingInCalls reports as ESuccess; ECompleted is the request's end, after either.
        /// </summary>
        public enum ServerCallStatus { ESuccessCall, EFailedCall, ECompleteCall , ENone, EStarted,
            /// <summary>
            /// The aliases reuse 0, 1 and 2, which leaves ENone at 3 and EStarted at 4.
            /// </summary>
            ESuccess = ESuccessCall, SUCCESS = ESuccessCall, ECompeleted = ESuccessCall,
            EFailed = EFailedCall, FAILED = EFailedCall, ECompleted = ECompleteCall}
        /// <summary>
        /// The explicit values are written out of order. Counting from MainPage = 0 gives
        /// HistoryPage 1, Places 2 and Schedule 3, then PlaceHolderIcon 4 and None 5.
        /// </summary>
        public enum PageType { PlaceHolderIcon = 4, MainPage = 0, HistoryPage, Places, Schedule ,None = 5 };

        /// <summary>
        /// The locator service's base-URL document, from the setting FAMILYMAP_LOCATE_URL; empty when it is not set.
        /// </summary>
        public static readonly string LOCATE_URL = System.Environment.GetEnvironmentVariable("FAMILYMAP_LOCATE_URL") ?? "";
        public static readonly string CARRIER_STRING = "";

        public const string UNKNOWN_ADDRESS = "unknown address";
        
    }

  

}
