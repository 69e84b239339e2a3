/*
 * Declares two numbering schemes for analytics events and an empty class. IXNOTIAFamilyMapEvents
 * gives each member an explicit code, a shared base of 25601 plus an offset. ATTFM_WP8_GAEvents
 * numbers its members consecutively from 0, so its values depend on member order.
 */
namespace RenraVel
{
    public enum IXNOTIAFamilyMapEvents
    {
        /// <summary>
        /// Offsets run from 85 to 101 without gaps, so values span 25686 (SignInEvent) to 25702
        /// (SignupStep1); C# accepts a repeated value without complaint, and that would make two
        /// names equal.
        /// </summary>
        SignInEvent = 25601 + 85,
        MyFamilyEvent = 25601 + 86,
        ManageFamilyEvent = 25601 + 87,

        AddFamilyEvent = 25601 + 88,
        EditFamilyMemberEvent = 25601 + 89,

        MyInfoEvent = 25601 + 90,
        LocateEvent = 25601 + 91,
        LocateEventTimeOut = 25601 + 92,
        RelocateEvent = 25601 + 93,
        CancelAccountEvent = 25601 + 94,
        ForgetPasswordEvent = 25601 + 95,
        LogOutEvent = 25601 + 96,
        AutomaticLogingInEvent = 25601 + 97,
        HistoryEvent = 25601 + 98,

        SigupEvent = 25601 + 99,
        FirstRunEvent = 25601 + 100,
        SignupStep1 = 25601 + 101,
    }

    public enum ATTFM_WP8_GAEvents
    {

        /// <summary>
        /// Each member after forget is one above the previous, so toast_failed_relocate is 44;
        /// inserting a name anywhere shifts every value below it.
        /// </summary>
        forget = 0,
        forgot_code_sent,
        login,
        login_success,
        login_failed,
        locates,
        locate_on_demand,
        locate_retry,
        locate_success,
        locate_fail,
        locate_accuracy,
        locate_latency,
        locate_error,
        locate_time,
        schedule,
        schedule_create,
        schedule_delete,
        schedule_update,
        place,
        place_create,
        place_delete,
        place_update,
        settings,
        child_rename,
        child_added,
        child_deleted,
        password_preference,
        email_changed,
        time_zone_changed,
        reset_password,
        logout,
        signup,
        signup_jump_temp_screen,
        signup_request_code,
        signup_resend_code,
        signup_read_terms,
        signup_read_privacy,
        signup_complete,
        cancel,
        maps,
        map_go_detailed,
        map_back_to_thumbnail, 
        toast,
        toast_success_click,
        toast_failed_relocate,

        // The events that FamilyMap's pages track (categories, actions and labels), numbered on from 45.
        ACCURACY, Button_AddMember, CancelAccount, ClickOnSave, CreateSchedule, DeleteFamilyMember,
        DeleteLandmark, DeleteScheduleYes, EFlash, EFlashGoHome, EMAIL, ENone, EReset, ESubmitFailed,
        EVENT_ADD_PLACE, EVENT_ADD_PLACE_ADD, EditFamilyMember, EditLandmark, Family_Tracker, LOCATE_FAILED,
        LOCATE_RETRY, LOCATE_SUCCESS, LOCATE_TRIGGERED, LOCATION, LandmarkScreen, MainLargeMapPage,
        OS_BUTTONS, OS_BUTTON_CLICK, OnNavigatedTo, PASSWORD_PROMPT, PLACES, RESEND_VERIFICATION_CODE,
        SAVE_PLACE, SETTINGS, SETTING_CHANGED, SIGN_OUT, Schedules, Setting, SignIn, SignInSuccess,
        Signup360, SignupFinish, TIME, TIMEZONE, TOASTCLICKED, TOASTSURFACED, UpdateSchedule, VERIFICATION_SCREEN,
        /// <summary>
        /// WEBREQUEST_FAILED ends the list at 93; appending after it leaves all existing values
        /// unchanged.
        /// </summary>
        WEBREQUEST_FAILED,
    }

    /// <summary>
    /// Holds only an empty public constructor, so creating one does nothing.
    /// </summary>
    public sealed class RenraVelEvents
    {
        public RenraVelEvents()
        {
        }
    }
}
