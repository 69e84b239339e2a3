// Stand-in for the Crittercism crash-reporting SDK: the app's Init is kept, no report is ever sent.
namespace CrittercismSDK
{
    public static class Crittercism
    {
        /// <summary>The app id the app started the SDK with; null before Init.</summary>
        public static string AppId { get; private set; }

        public static void Init(string appId)
        {
            AppId = appId;
        }
    }
}
