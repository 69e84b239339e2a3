/*
 * Wraps the application's isolated storage settings as a key-value store and exposes one persisted
 * boolean flag. The constructor takes the shared settings object, the flag's getter reads it
 * through a typed lookup with a default, and its setter writes the value and then saves at once.
 */
using System;
using System.Linq;
using System.IO.IsolatedStorage;

namespace eMMCCleaner
{
    class IsolatedStorage
    {
        #region Fields

        /// <summary>
        /// Changing this key makes a flag saved under the old key unreadable, so the flag reads as
        /// false.
        /// </summary>
        private const string SD_CARD_SEEN_KEY = "SDCardSeen";
        private IsolatedStorageSettings _isoStore; // Isolated Storage Settings

        #endregion

        #region Constructors

        public IsolatedStorage()
        {
            try
            {
                _isoStore = IsolatedStorageSettings.ApplicationSettings;
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region App setting properties

        public bool SDCardSeen
        {
            get
            {
                return GetValueOrDefault<bool>(SD_CARD_SEEN_KEY, false);
            }
            set
            {
                AddOrUpdateValue(SD_CARD_SEEN_KEY, value);
                // Saving here persists the flag without callers needing a separate Save call.
                Save();
            }
        }

        #endregion

        #region Basic functions

        /// <summary>
        /// Returns true when the key is added or its stored value replaced; nothing persists until
        /// Save.
        /// </summary>
        public bool AddOrUpdateValue(string key, Object value)
        {
            bool valueChanged = false;

            if (_isoStore.Contains(key))
            {
                if (_isoStore[key] != value)
                {
                    _isoStore[key] = value;
                    valueChanged = true;
                }
            }
            else
            {
                _isoStore.Add(key, value);
                valueChanged = true;
            }
            return valueChanged;
        }

        public valueType GetValueOrDefault<valueType>(string key, valueType defaultValue)
        {
            valueType value;

            if (_isoStore.Contains(key))
            {
                // The cast throws if the stored value's type differs from valueType.
                value = (valueType)_isoStore[key];
            }
            else
            {
                value = defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Save all the data into Isolated Storage
        /// </summary>
        public void Save()
        {
            try
            {
                // Failures are swallowed, so callers get no sign the write did not persist.
                _isoStore.Save();
            }
            catch (Exception)
            {

            }
        }

        #endregion
    }
}
