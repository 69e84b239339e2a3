using System.IO.IsolatedStorage;

namespace Drive.Utils
{
    /// <summary>
    /// The id that analytics knows this user by; a reset makes the next session a new user.
    /// </summary>
    public static class AnalyticsIdHelper
    {
        public const string UserIdKey = "AnalyticsUserId";

        public static void ResetUserId()
        {
            IsolatedStorageSettings.ApplicationSettings.Remove(UserIdKey);
            IsolatedStorageSettings.ApplicationSettings.Save();
        }
    }
}
