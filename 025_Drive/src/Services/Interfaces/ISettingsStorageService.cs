using System;

namespace Drive.Services.Interfaces
{
    /// <summary>
    /// Key and value settings held in IsolatedStorageSettings.
    /// </summary>
    public interface ISettingsStorageService
    {
        /// <summary>
        /// Raised when settings cannot be read or written.
        /// </summary>
        event EventHandler SettingsFailedEvent;

        /// <summary>
        ///  Adds or Updates a value for a specific key to the IsolatedStorageSettings
        /// </summary>
        /// <param name="key">The key for the new value</param>
        /// <param name="value">The value to save</param>
        /// <returns>Return true if it was added or updated successfully</returns>
        bool AddOrUpdateValue(string key, object value);

        /// <summary>
        /// Gets the value or the default value for the requested key from the app's IsolatedStorageSettings
        /// </summary>
        /// <typeparam name="T">The Type of the value to return</typeparam>
        /// <param name="key">The key of the value to return</param>
        /// <param name="defaultValue">The default value to return if the requested key doesn't</param>
        /// <returns>Returns the value of the requested key or the default value</returns>
        T GetValueOrDefault<T>(string key, T defaultValue);
        /// <summary>
        /// Same as the overload above, with the default value of T used for a missing key.
        /// </summary>
        T GetValueOrDefault<T>(string key);
    }
}
