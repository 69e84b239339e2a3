// Stand-in for the phone's Windows.Phone.System.UserProfile.LockScreen (Windows Runtime): the lock screen
// background image; only the app that provides the lock screen may set it. Setting it is recorded.
using System;

namespace Windows.Phone.System.UserProfile
{
    public static class LockScreen
    {
        private static Uri imageUri;

        public static Uri GetImageUri()
        {
            if (!LockScreenManager.IsProvidedByCurrentApplication) throw new InvalidOperationException("The app is not the lock screen provider.");
            return imageUri;
        }

        public static void SetImageUri(Uri uri)
        {
            if (!LockScreenManager.IsProvidedByCurrentApplication) throw new InvalidOperationException("The app is not the lock screen provider.");
            imageUri = uri;
            global::PhoneHostRuntime.WindowsRecords.Add("LockScreen", uri == null ? string.Empty : uri.ToString());
        }
    }
}
