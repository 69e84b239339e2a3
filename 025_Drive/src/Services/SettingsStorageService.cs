using System;
using System.IO.IsolatedStorage;
using System.Threading;
using Drive.Common.Utils;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// The app's settings in IsolatedStorageSettings, guarded by the settings mutex that the commute
    /// agent also takes; a failed save raises SettingsFailedEvent.
    /// </summary>
    public class SettingsStorageService : ISettingsStorageService
    {
        private static readonly Mutex mutex = new Mutex(false, MutexNames.ISOSTORAGE_SETTINGS);

        public event EventHandler SettingsFailedEvent;

        public bool AddOrUpdateValue(string key, object value)
        {
            var settings = IsolatedStorageSettings.ApplicationSettings;
            object current;
            if (settings.TryGetValue(key, out current) && Equals(current, value))
                return false;
            mutex.WaitOne();
            try
            {
                settings[key] = value;
                settings.Save();
            }
            catch (IsolatedStorageException)
            {
                if (SettingsFailedEvent != null) SettingsFailedEvent(this, EventArgs.Empty);
            }
            finally
            {
                mutex.ReleaseMutex();
            }
            return true;
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            object value;
            return IsolatedStorageSettings.ApplicationSettings.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public T GetValueOrDefault<T>(string key)
        {
            return GetValueOrDefault(key, default(T));
        }
    }
}
