/*
 * Reads a boolean from the isolated application settings while holding a named mutex, waiting at
 * most 100 ms for it; a stored value is returned when present, otherwise the caller's default.
 */
namespace Drive.BackgroundAgent
{
    using System.IO.IsolatedStorage;

    public class Settings
    {
        public static bool GetValue(string key, bool defaultValue)
        {
            bool value = true;
            bool hasValue = false;

            try
            {
                try
                {
                    // If WaitOne throws, the read still proceeds as though the lock were held.
                    hasValue = mutex.WaitOne(100);
                }
                catch (System.Exception)
                {
                    hasValue = true;
                }
                if (hasValue)
                {
                    // app settings
                    if (IsolatedStorageSettings.ApplicationSettings.TryGetValue(key, out value))
                    {
                        return value;
                    }
                    return defaultValue;
                }
            }
            finally
            {
                // Runs on both returns inside the try, releasing only when hasValue was set.
                if (hasValue)
                {
                    mutex.ReleaseMutex();
                }
            }
            // This is reached only when the mutex wasn't acquired, and it returns the supplied
            // default.
            return defaultValue;
        }

        /// <summary>
        /// Created without initial ownership; the name lets any process opening "SettingsMutex"
        /// share the same lock.
        /// </summary>
        static System.Threading.Mutex mutex = new System.Threading.Mutex(false, "SettingsMutex");
    }
}
