/*
 * Defines the event names as public string constants, grouped under header comments by screen or
 * feature, so callers refer to names instead of typing the text. Each value is words, digits and
 * underscores only, so when one is passed as CustomEvent's eventName, Uri.EscapeDataString leaves
 * it unchanged in the n parameter.
 */
namespace EvmeVia
{
    /// <summary>
    /// Holds only const fields, so no instance is needed. Const values are copied into calling code
    /// at compile time, so code in another assembly keeps the old text until it is rebuilt.
    /// </summary>
    public class RenvarioEvent
    {
        //App lifecyle
        public const string ApplicationLaunch = "Application_Launch";
        /// <summary>
        /// Each value is written out by hand, not derived from its name, so a rename must edit both
        /// sides; e.g. DriveScreenDisplayed carries Drive_Screen_Displayed.
        /// </summary>
        public const string DriveScreenDisplayed = "Drive_Screen_Displayed";
        public const string AppExit = "App_Exit";
        public const string AppBackground = "App_Background";

        //FTUE Events
        public const string StartPageDisplayed = "Start_Page_Displayed";
        /// <summary>
        /// Screen-shown values end in _Displayed, the same suffix used by DriveScreenDisplayed,
        /// TurnlistDisplayed and SearchResultsPageDisplayed.
        /// </summary>
        public const string LocationPageDisplayed = "Location_Page_Displayed";
        public const string LoadingScreenDisplayed = "Loading_Screen_Displayed";
        public const string PTNScreenDisplayed = "PTN_Screen_Displayed";
        public const string EnterPINScreenDisplayed = "EnterPIN_Screen_Displayed";
        public const string RequestPINScreenDisplayed = "RequestPIN_Screen_Displayed";

        //Dashboard Events
        public const string OneBoxSearch = "One_Box_Search";
        /// <summary>
        /// Control clicks in this group end in _Clicked, while OneBoxSearch names the action
        /// without a suffix.
        /// </summary>
        public const string MapClicked = "Map_Clicked";
        public const string MoreClicked = "More_Clicked";
        public const string ResumeTripClicked = "Resume_Trip_Clicked";

        //Places Events
        public const string HomeClicked = "Home_Clicked";
        public const string WorkClicked = "Work_Clicked";
        public const string RecentsClicked = "Recents_Clicked";
        public const string ContactsClicked = "Contacts_Clicked";
        public const string AddressClicked = "Address_Clicked";
        public const string AirportsClicked = "Airports_Clicked";
        /// <summary>
        /// Pairs with SetUpHomeFinished in the Settings group, whose value differs only by Finished
        /// in place of Clicked; SetUpWorkClicked pairs with SetUpWorkFinished the same way.
        /// </summary>
        public const string SetUpHomeClicked = "Set_Up_Home_Clicked";
        public const string SetUpWorkClicked = "Set_Up_Work_Clicked";
        public const string FavoritesClicked = "Favorites_Clicked";
        public const string FavoritesAddClicked = "Favorites_Add_Clicked";
        /// <summary>
        /// Shares the DSR_ prefix with the three DSR values further down, which switch to lower
        /// case after the prefix.
        /// </summary>
        public const string DSRClicked = "DSR_Clicked";
        /// <summary>
        /// The Pin_to_Start_My_ prefix recurs in PinToStartMyPlacesClicked and
        /// PinToStartMyMapsClicked, one value per area. The values use lower-case to where the
        /// names use To.
        /// </summary>
        public const string PinToStartMyNavClicked = "Pin_to_Start_My_Nav_Clicked";
        public const string AccountClicked = "Account_Clicked";
        public const string SettingsClicked = "Settings_Clicked";
        public const string FeedbackClicked = "Feedback_Clicked";
        public const string AboutClicked = "About_Clicked";
        public const string BackClicked = "Back_Clicked";

        //Maps Events
        public const string CoffeeClicked = "Coffee_Clicked";
        public const string NightlifeClicked = "Nightlife_Clicked";
        public const string FoodClicked = "Food_Clicked";
        public const string ATMClicked = "ATM_Clicked";
        public const string GasClicked = "Gas_Clicked";
        public const string LodgingClicked = "Lodging_Clicked";
        public const string ParkingClicked = "Parking_Clicked";
        public const string TransportClicked = "Transport_Clicked";
        public const string MoviesClicked = "Movies_Clicked";
        public const string GroceryClicked = "Grocery_Clicked";
        public const string ShoppingClicked = "Shopping_Clicked";
        public const string WiFiClicked = "WiFi_Clicked";
        public const string SeeAllClicked = "SeeAll_Clicked";
        /// <summary>
        /// Pin values follow Type_Pin_to_Start_Clicked but list the types in a different order from
        /// the clicks above, so find them by name, not by position.
        /// </summary>
        public const string ATMPinToStartClicked = "ATM_Pin_to_Start_Clicked";
        public const string FoodPinToStartClicked = "Food_Pin_to_Start_Clicked";
        public const string CoffeePinToStartClicked = "Coffee_Pin_to_Start_Clicked";
        public const string GasPinToStartClicked = "Gas_Pin_to_Start_Clicked";
        public const string GroceryPinToStartClicked = "Grocery_Pin_to_Start_Clicked";
        public const string LodgingPinToStartClicked = "Lodging_Pin_to_Start_Clicked";
        public const string MoviesPinToStartClicked = "Movies_Pin_to_Start_Clicked";
        public const string NightlifePinToStartClicked = "Nightlife_Pin_to_Start_Clicked";
        public const string ParkingPinToStartClicked = "Parking_Pin_to_Start_Clicked";
        public const string ShoppingPinToStartClicked = "Shopping_Pin_to_Start_Clicked";
        public const string TransportPinToStartClicked = "Transport_Pin_to_Start_Clicked";
        public const string WiFiPinToStartClicked = "WiFi_Pin_to_Start_Clicked";
        /// <summary>
        /// Unpin values list the same twelve types in the same order as the Pin values, with Unpin
        /// in place of Pin in both name and value.
        /// </summary>
        public const string ATMUnpinToStartClicked = "ATM_Unpin_to_Start_Clicked";
        public const string FoodUnpinToStartClicked = "Food_Unpin_to_Start_Clicked";
        public const string CoffeeUnpinToStartClicked = "Coffee_Unpin_to_Start_Clicked";
        public const string GasUnpinToStartClicked = "Gas_Unpin_to_Start_Clicked";
        public const string GroceryUnpinToStartClicked = "Grocery_Unpin_to_Start_Clicked";
        public const string LodgingUnpinToStartClicked = "Lodging_Unpin_to_Start_Clicked";
        public const string MoviesUnpinToStartClicked = "Movies_Unpin_to_Start_Clicked";
        public const string NightlifeUnpinToStartClicked = "Nightlife_Unpin_to_Start_Clicked";
        public const string ParkingUnpinToStartClicked = "Parking_Unpin_to_Start_Clicked";
        public const string ShoppingUnpinToStartClicked = "Shopping_Unpin_to_Start_Clicked";
        public const string TransportUnpinToStartClicked = "Transport_Unpin_to_Start_Clicked";
        public const string WiFiUnpinToStartClicked = "WiFi_Unpin_to_Start_Clicked";
        public const string PinToStartMyPlacesClicked = "Pin_to_Start_My_Places_Clicked";
        /// <summary>
        /// Suffixes in this part vary with the input: _Clicked for buttons, _Tapped for zoom
        /// buttons and _Function for gestures.
        /// </summary>
        public const string DownArrowClicked = "Down_Arrow_Clicked";
        public const string UpArrowClicked = "Up_Arrow_Clicked";
        public const string ZoomOutButtonTapped = "Zoom_Out_Button_Tapped";
        public const string ZoomInButtonTapped = "Zoom_In_Button_Tapped";
        public const string DoubleTapFunction = "Double_Tap_Function";
        public const string PinchToZoomFunction = "Pinch_to_Zoom_Function";
        public const string LayersClicked = "Layers_Clicked";
        public const string SatelliteClicked = "Satellite_Clicked";
        public const string TrafficClicked = "Traffic_Clicked";
        public const string TrafficCamerasClicked = "Traffic_Cameras_Clicked";
        public const string CurrentLocationClicked = "Current_Location_Clicked";
        public const string PinToStartMyMapsClicked = "Pin_to_Start_My_Maps_Clicked";

        //POI Info Page Events
        public const string POIClicked = "POI_Clicked";
        public const string DriveClicked = "Drive_Clicked";
        public const string ShareClicked = "Share_Clicked";
        public const string SyncClicked = "Sync_Clicked";
        public const string DeleteClicked = "Delete_Clicked";
        public const string PinToStartClicked = "Pin_to_Start_Clicked";
        public const string CallClicked = "Call_Clicked";
        public const string POISponsoredClicked = "POI_Sponsored_Clicked";
        /// <summary>
        /// POI_OrganicAd_Clicked and POI_Organic_Clicked differ only by Ad, so a text prefix of
        /// POI_Organic matches both.
        /// </summary>
        public const string POIOrganicAdClicked = "POI_OrganicAd_Clicked";
        public const string POIOrganicClicked = "POI_Organic_Clicked";
        /// <summary>
        /// Carries no screen prefix, so the text alone does not say which page was scrolled.
        /// </summary>
        public const string ScrolledToBottom = "Scrolled_To_Bottom";

        //POI Map
        public const string LocationPinClicked = "Location_Pin_Clicked";

        //Search Result
        public const string SearchResultsPageDisplayed = "Searchresults_Page_Displayed";
        /// <summary>
        /// These search values carry no search prefix, unlike SearchResultsPageDisplayed above
        /// them.
        /// </summary>
        public const string DisplayChanged = "Display_Changed";
        public const string SortingClicked = "Sorting_Clicked";

        //Settings
        public const string SetUpHomeFinished = "Set_Up_Home_Finished";
        public const string SetUpWorkFinished = "Set_Up_Work_Finished";

        //MyPlaces
        public const string MyPlacesDeletePin = "My_Places_Delete_Pin";

        //Feeback
        public const string FeedbackSent = "Feedback_Sent";

        //POIInfo Page navigation
        public const string POIMainPage = "POI_Main_Page";
        /// <summary>
        /// Page values follow POI_Name_Page, e.g. POI_Ratings_Page, and carry no click suffix.
        /// </summary>
        public const string POIRatingsPage = "POI_Ratings_Page";
        public const string POIOverviewPage = "POI_Overview_Page";
        public const string POIMenuPage = "POI_Menu_Page";
        public const string POIShowsPage = "POI_Shows_Page";

        //Route Plan
        public const string RouteSettingsClicked = "Route_Settings_Clicked";
        public const string TurnlistDisplayed = "Turnlist_Displayed";
        public const string CancelClicked = "Cancel_Clicked";

        //Route Plan - Share
        public const string SMSClicked = "SMS_Clicked";
        /// <summary>
        /// SMS outcomes use Canceled, Sent and Error after the SMS_ prefix; EmailClicked has no
        /// outcome values beside it.
        /// </summary>
        public const string EmailClicked = "Email_Clicked";
        public const string SMSCanceled = "SMS_Canceled";
        public const string SMSSent = "SMS_Sent";
        public const string SMSError = "SMS_Error";

        // Route Plan - Actions
        public const string ClipboardClicked = "Clipboard_Clicked";
        /// <summary>
        /// Navigation_Clicked and Navigate_Clicked differ by one word and are separate values.
        /// </summary>
        public const string NavigationClicked = "Navigation_Clicked";
        public const string NavigateClicked = "Navigate_Clicked";
        public const string RouteClicked = "Route_Clicked";
        public const string NearbyClicked = "Nearby_Clicked";
        public const string ExitClicked = "Exit_Clicked";

        //Navigation
        public const string ReplayGuidanceClicked = "Replay_Guidance_Clicked";
        /// <summary>
        /// Arrival is the only value here without a suffix; ArrivalAddClicked extends it with
        /// _Add_Clicked.
        /// </summary>
        public const string Arrival = "Arrival";
        public const string ArrivalAddClicked = "Arrival_Add_Clicked";
        public const string RouteSummaryClicked = "Route_Summary_Clicked";
        public const string TurnsSegmentClicked = "Turns_Segment_Clicked";

        //Traffic
        public const string TrafficSummaryPage = "Traffic_Summary_Page";
        public const string MinimizeAllDelaysClicked = "Minimize_All_Delays_Clicked";
        public const string TrafficSegmentClicked = "Traffic_Segment_Clicked";
        public const string AvoidSegmentClicked = "Avoid_Segment_Clicked";

        //Navigation Actions
        public const string NavigationOrientation = "Navigation_Orientation";
        /// <summary>
        /// Neither value in this group ends in _Clicked.
        /// </summary>
        public const string NavigationOverSpeedWarning = "Navigation_Over_Speed_Warning";

        //DSR Events
        public const string DSRManualStart = "DSR_manual_start";
        /// <summary>
        /// DSR values are lower case after the prefix, e.g. DSR_manual_cancel, so text matches must
        /// keep that casing.
        /// </summary>
        public const string DSRManualCancel = "DSR_manual_cancel";
        public const string DSRVoiceCancel = "DSR_voice_cancel";

        /// <summary>
        /// These three have no header of their own and sit under the DSR header. Their values end
        /// in lower-case _upgrade, and RenvarioEventCategory has an Upgrade category beside them.
        /// </summary>
        public const string DailyUpgrade = "Daily_upgrade";
        public const string MonthlyUpgrade = "Monthly_upgrade";
        public const string AnnualUpgrade = "Annual_upgrade";

        //Feedback
        public const string FeedbackConfirmed = "Feedback_Confirmed";

        //UserProfile
        public const string EmailCreateAcctFinished = "Email_Create_Acct_Finished";
        /// <summary>
        /// Each profile field has a plain and a Create_Acct form, e.g. Name_Finished and
        /// Name_Create_Acct_Finished.
        /// </summary>
        public const string NameFinished = "Name_Finished";
        public const string NameCreateAcctFinished = "Name_Create_Acct_Finished";
        public const string UserNameConfirmed = "User_Name_Confirmed";
        public const string UserNameCreateAcctFinished = "User_Name_Create_Acct_Finished";

        //share page
        public const string SelectFromContactsClicked = "Select_From_Contacts_Clicked";
        /// <summary>
        /// Contact_Clicked is distinct from Select_From_Contacts_Clicked above and from
        /// ShareETA_Contacts_Clicked at the end.
        /// </summary>
        public const string ContactClicked = "Contact_Clicked";
        public const string PhoneShareClicked = "Phone_Share_Clicked";
        public const string PhoneNumberEntered = "Phone_Number_Entered";
        public const string ShareAddressSubmitted = "Share_Address_Submitted";
        public const string PhoneShareCancelled = "Phone_Share_Cancelled";

        //directions
        public const string DirectionsClicked = "Directions_Clicked";

        //Global Login
        public const string GlobalLoginCreateAccount = "GlobalLogin_Create_Account";
        /// <summary>
        /// GlobalLogin is written as one word before the first underscore, the same text as the
        /// GlobalLogin category.
        /// </summary>
        public const string GlobalLoginLoginCompleted = "GlobalLogin_Login_Completed";

        //HybridMap
        public const string HybridMapWesternUSdownload = "HybridMap_WesternUS_download";
        /// <summary>
        /// Western, Central and Eastern each have a download and a delete value, six in all, joined
        /// to HybridMap_ with underscores.
        /// </summary>
        public const string HybridMapCentralUSdownload = "HybridMap_CentralUS_download";
        public const string HybridMapEasternUSdownload = "HybridMap_EasternUS_download";
        public const string HybridMapWesternUSdelete = "HybridMap_WesternUS_delete";
        public const string HybridMapCentralUSdelete = "HybridMap_CentralUS_delete";
        public const string HybridMapEasternUSdelete = "HybridMap_EasernUS_delete";

        //Map With Favorites
        public const string MapFavoritesPinClicked = "MapFavorites_Pin_Clicked";

        //Lock Screen
        public const string LockScreenEnabled = "LockScreen_Enabled";
        /// <summary>
        /// Both lock screen values start with the LockScreen category text.
        /// </summary>
        public const string LockScreenDisabled = "LockScreen_Disabled";

        //Avatar
        public const string AvatarArrow = "Avatar_Arrow";
        /// <summary>
        /// There are thirteen avatar values, Arrow through SportsCar. Each is spelled out
        /// independently of its name, so compare against these constants rather than retyping the
        /// text.
        /// </summary>
        public const string AvatarCar = "Avatar_Car";
        public const string AvatarCompact = "Avatar_Compact";
        public const string AvatarConvertible = "Avatar_Convertible";
        public const string AvatarMainBattleTank = "Avatar_Main_Battle_Tank";
        public const string AvatarMinivan = "Avatar_Minivan";
        public const string AvatarMonsterTruck = "Avater_Monster_Truck";
        public const string AvatarMotorcycle = "Avatar_Motorcycle";
        public const string AvatarMuscleCar = "Avatar_Muscle_Car";
        public const string AvatarOldSchool = "Avatar_Old_School";
        public const string AvatarSUV = "Avatar_SUV";
        public const string AvatarSpaceFighter = "Avatar_Space_Fighter";
        public const string AvatarSportsCar = "Avatar_Sports_Car";

        //Marketplace Billing
        public const string MarketplaceBillingPurchase30DaysPromoClicked = "MarketplaceBilling_Purchase_30DaysPromo_Clicked";
        /// <summary>
        /// Billing values follow MarketplaceBilling_Purchase_Plan_Clicked, five in all including
        /// the Confirm step.
        /// </summary>
        public const string MarketplaceBillingPurchaseMonthlyClicked = "MarketplaceBilling_Purchase_Monthly_Clicked";
        public const string MarketplaceBillingPurchaseAnnualClicked = "MarketplaceBilling_Purchase_Annual_Clicked";
        public const string MarketplaceBillingPurchaseFreeClicked = "MarketplaceBilling_Purchase_Free_Clicked";
        public const string MarketplaceBillingPurchaseConfirmClicked = "MarketplaceBilling_Purchase_Confirm_Clicked";

        //Local Search Advertising
        public const string Nearby = "Nearby";
        /// <summary>
        /// These three have no action suffix. The Nearby value is the same text as
        /// RenvarioEventCategory.Nearby, so the text alone does not tell an event from a category.
        /// </summary>
        public const string NearDestination = "Near_Destination";
        public const string PanMap = "Pan_Map";

        //Speed Warning
        public const string SpeedWarningTurnedOn = "Audible_Speed_Warning_On";
        /// <summary>
        /// The value, not the name, is the text that is passed on: SpeedWarningTurnedOn carries
        /// Audible_Speed_Warning_On.
        /// </summary>
        public const string SpeedWarningTurnedOff = "Audible_Speed_Warning_Off";

        //Rate me feedback
        public const string RateMeFeedbackRateClicked = "Rate_Us_Button_Clicked";
        /// <summary>
        /// RateMeFeedbackRateClicked carries Rate_Us_Button_Clicked, while the others in this group
        /// use the Rate_Me_ prefix. To map received text back to a constant, search by value.
        /// </summary>
        public const string RateMeFeedbackLaterClicked = "Rate_Me_Maybe_Later_Clicked";
        public const string RateMeFeedbackImprovementClicked = "Rate_Me_Improvement_Clicked";
        public const string RateMeFeedbackSubmitClicked = "Rate_Me_Submit_Clicked";
        /// <summary>
        /// This one ends in _Added, not _Clicked.
        /// </summary>
        public const string RateMeFeedbackTurnOnEmailOption = "Rate_Me_Email_Option_Added";
        public const string RateMeFeedbackBackKeyClicked = "Rate_Me_Back_Key_Clicked";

        //RatingsPage
        public const string RatingsPageYelpClicked = "RatingsPage_Yelp_Clicked";
        /// <summary>
        /// Both values use the RatingsPage_ prefix, the same text as the RatingsPage category.
        /// </summary>
        public const string RatingsPageTripAdvisorClicked = "RatingsPage_TripAdvisor_Clicked";

        //ShareETA
        public const string ShareETAClicked = "ShareETA_Enabled";
        /// <summary>
        /// ShareETAClicked carries ShareETA_Enabled, while the contacts, phone, share and cancel
        /// values all end in _Clicked.
        /// </summary>
        public const string ShareETASelectFromConacts = "ShareETA_Contacts_Clicked";
        public const string ShareETAEnterPhoneNumber = "ShareETA_Phone_Clicked";
        public const string ShareETASendShare = "ShareETA_Share_Clicked";
        /// <summary>
        /// Distinct from CancelClicked in Route Plan: ShareETA_Cancel_Clicked versus
        /// Cancel_Clicked.
        /// </summary>
        public const string ShareETACancel = "ShareETA_Cancel_Clicked";
    }
}
