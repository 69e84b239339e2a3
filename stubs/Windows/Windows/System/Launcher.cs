// Stand-in for the phone's Windows.System.Launcher (Windows Runtime): the phone would hand the URI or file to
// another app; here the launch is recorded for the host to print, and counts as launched.
using System;
using System.Threading.Tasks;
using PhoneHostRuntime;
using Windows.Foundation;
using Windows.Storage;

namespace Windows.System
{
    public static class Launcher
    {
        public static IAsyncOperation<bool> LaunchUriAsync(Uri uri)
        {
            WindowsRecords.Add("Launcher", "uri " + uri);
            return Task.FromResult(true).AsAsyncOperation();
        }

        public static IAsyncOperation<bool> LaunchFileAsync(IStorageFile file)
        {
            WindowsRecords.Add("Launcher", "file " + file.Path);
            return Task.FromResult(true).AsAsyncOperation();
        }
    }
}
