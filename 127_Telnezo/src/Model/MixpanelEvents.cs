/*
 * Holds string constants naming analytics events, one per user action or app moment such as
 * launch, sign-in, left-menu taps, camera use and movie likes. They fit the string eventName
 * parameter of IMixpanelService.SendEvent, and the value, not the constant's name, is the text
 * that would be recorded.
 */
namespace Telnezo.Model
{
    /// <summary>
    /// Members are const, so their values are copied into calling code at compile time; changing a
    /// string needs callers rebuilt and starts a new event name, separate from data already
    /// gathered under the old text.
    /// </summary>
    public static class MixpanelEvents
    {
        public const string AppLaunched = "App Launched";
        public const string AppEnteredBackground = "App Entered Background";
        public const string FacebookSignInSignUp = "Tapped Facebook Sign/In Up Button";
        public const string SharedMovie = "Shared Movie";
        public const string ProfileLikesButton = "Tapped Profile Likes Button";
        public const string ProfileFollowingButton = "Tapped Profile Following Button";
        public const string ProfileFollowersButton = "Tapped Profile Followers Button";
        public const string ProfileMoviesButton = "Tapped Profile Movies Button";
        public const string AnotherUserProfileFollowButton = "Tapped Follow Button";
        public const string AnotherUserProfileUnfollowButton = "Tapped Unfollow Button";
        public const string MovieCommented = "Commented On Movie";
        public const string Notifications = "Tapped Notification";
        public const string FriendsMenu = "Tapped Add Friends in Left Menu";
        public const string SettingsMenu = "Tapped Settings in Left Menu";
        public const string NotificationsMenu = "Tapped Notifications in Left Menu";
        public const string NerbyMenu = "Tapped Nearby in Left Menu";
        public const string ProfileMenu = "Tapped Profile in Left Menu";
        public const string SignInUpMenu = "Tapped Sign In in Left Menu";
        public const string FeedsMenu = "Tapped Home Feed in Left Menu";
        public const string SourcePrivacy = "Changed Source Privacy";
        public const string StartRecording = "Started Recording";
        public const string TappedCameraButton = "Tapped Camera Button";
        public const string RegisterPage = "Opened Register Page";
        public const string DiscardSource = "Discarded Source";
        public const string UnlikeMovie = "Unliked Movie";
        public const string LikedMovie = "Liked Movie";
        /// <summary>
        /// The value reads Uploaded Source, so events sent with this constant are grouped under
        /// that text, not under the constant's name.
        /// </summary>
        public const string UploadedMovie = "Uploaded Source";
        public const string ViewedProfile = "Viewed Profile";
        public const string SignedUp = "Signed Up";
        public const string SignedUpFacebook = "Signed Up via Facebook";
        public const string SignedIn = "Signed In";
        public const string SignedOut = "Signed Out";
        public const string MovieEditor = "Opened Movie Editor";
        public const string PressedRecord = "Pressed Record";
        public const string ZoomedCamera = "Zoomed Camera";
        public const string MovieWatched = "Watched Movie";
        public const string ExitCamera = "Exited Camera";
        public const string OpenedMap = "Opened Map";
    }
}
