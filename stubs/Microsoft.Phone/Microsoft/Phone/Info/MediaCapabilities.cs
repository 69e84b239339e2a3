// Stands in for the phone's Microsoft.Phone.Info.MediaCapabilities (Microsoft.Phone.dll).
namespace Microsoft.Phone.Info
{
    public static class MediaCapabilities
    {
        public static bool IsMultiResolutionVideoSupported
        {
            get { return false; }
        }
    }
}
