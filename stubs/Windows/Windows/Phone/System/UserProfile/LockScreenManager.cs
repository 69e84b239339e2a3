// Stand-in for the phone's Windows.Phone.System.UserProfile.LockScreenManager (Windows Runtime): whether this
// app provides the lock screen background. The request is recorded for the host; no user is here to
// grant it, so it is answered Denied.
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Phone.System.UserProfile
{
    public static class LockScreenManager
    {
        public static bool IsProvidedByCurrentApplication { get; internal set; }

        public static IAsyncOperation<LockScreenRequestResult> RequestAccessAsync()
        {
            global::PhoneHostRuntime.WindowsRecords.Add("LockScreenRequest", "access asked");
            return Task.FromResult(IsProvidedByCurrentApplication ? LockScreenRequestResult.Granted : LockScreenRequestResult.Denied).AsAsyncOperation();
        }
    }
}
