using Microsoft.Phone.Info;
using System;
using System.IO.IsolatedStorage;

namespace Nokia.Beamer.NextGeneration
{
    /// <summary>
    /// Provides settings for the app that can persist even if
    /// the app is terminated.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// Defines different quality settings of the app.
        /// </summary>
        public enum QualitySettings
        {
            /// <summary>
            /// Enum values are stored under QUALITY_KEY and cast back on read, so reordering or
            /// inserting members changes what saved settings mean.
            /// </summary>
            Error,     /// Likely won't work, bug test robustness
            Quality, /// Maximum quality.
            Balanced,  /// Balance between speed and quality.
            Speed      /// Maximum speed, quality may degrade.
        }

        /// <summary>
        /// These key strings name entries already in isolated storage; renaming one makes earlier
        /// saved values unreadable and they fall back to defaults.
        /// </summary>
        private const string ACCEPTED_WELCOME = "ACCEPTED_WELCOME";
        private const string HELP_SEQUENCE_COMPLETED = "HELP_SEQUENCE_COMPLETED";
        private const string QUALITY_KEY = "QUALITY_KEY";

        /// <summary>
        /// The firmware we need the device to be to support the RT API
        /// </summary>
        static public readonly int SupportedFirmware = 10492;

        /// <summary>
        /// The minimum version of the RT service version needed.
        /// </summary>
        /// <remarks>
        /// Currently the first public available version of the RT service.
        /// </remarks>
        static public readonly Version SupportedServiceVersion = new Version("1.0.0.0");

        /// <summary>
        /// Both durations are public and writable, so any caller can change them for the whole app.
        /// </summary>
        static public int DefaultVibratorVibrationDuration_1 = 2000000;

        static public int DefaultVibratorVibrationDuration_2 = 1000000;

        /// <summary>
        /// Gets or sets the quality setting used
        /// by the system.
        /// </summary>
        public static QualitySettings Quality { get; set; }
        /// <summary>
        /// Determined if the first dialog that welcomes the user is completed
        /// </summary>
        /// <remarks>
        /// Required settings only. 
        /// </remarks>
        public static bool AcceptedWelcomeComplete { get; set; }
        /// <summary>
        /// Determined if the user has seen the help sequence during first use
        /// </summary>
        /// <remarks>
        /// Required settings only.
        /// </remarks>
        public static bool HelpSequenceCompleted { get; set; }

        /// <summary>
        /// Saves the settings possibly previously read to the device's persistent storage.
        /// </summary>
        public static void Save()
        {
            // Write only stages values in the settings dictionary; nothing reaches storage until
            // the Save call below.
            Write(ACCEPTED_WELCOME, AcceptedWelcomeComplete);
            Write(HELP_SEQUENCE_COMPLETED, HelpSequenceCompleted);
            Write(QUALITY_KEY, Quality);

            // A failed save is swallowed, so the in-memory values stay changed while storage may
            // keep the old ones.
            try
            {
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Initializes the AppSettings
        /// </summary>
        public static void Initialize() { }

        /// <summary>
        /// The other two settings are read only once the welcome has been accepted; before that
        /// they keep the defaults, false and Balanced.
        /// </summary>
        static AppSettings()
        {
            try
            {
                AcceptedWelcomeComplete = (bool)Read(ACCEPTED_WELCOME, false);
                Quality = QualitySettings.Balanced;
                if (AcceptedWelcomeComplete)
                {
                    HelpSequenceCompleted = (bool)Read(HELP_SEQUENCE_COMPLETED, false);
                    // The cast works only when the stored object is a QualitySettings; anything
                    // else throws and the catch below resets all three settings.
                    Quality = (QualitySettings)Read(QUALITY_KEY, QualitySettings.Balanced);
                }
            }
            catch (Exception)
            {
                //no key value, assign default
                AcceptedWelcomeComplete = false;
                // The defaults here must match the default values passed to Read, so both ways of
                // failing give the same start state.
                HelpSequenceCompleted = false;
                Quality = QualitySettings.Balanced;
            }
        }

        /// <summary>
        /// Resets app settings to default values
        /// </summary>
        public static void Reset()
        {
            // Clear already empties the dictionary, so the Remove calls that follow find nothing;
            // the change persists only through the final Save.
            IsolatedStorageSettings.ApplicationSettings.Clear();
            IsolatedStorageSettings.ApplicationSettings.Remove(ACCEPTED_WELCOME);
            IsolatedStorageSettings.ApplicationSettings.Remove(HELP_SEQUENCE_COMPLETED);
            IsolatedStorageSettings.ApplicationSettings.Remove(QUALITY_KEY);
            IsolatedStorageSettings.ApplicationSettings.Save();
        }
        /// <summary>
        /// Reads the settings from the device.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        private static object Read(string key, object defaultValue)
        {
            // The default is returned unchanged when the key is missing or the lookup throws.
            object value = defaultValue; 


            try
            {
                // When this key is present its stored value is never read; presence alone means
                // true, whatever value was saved.
                if (IsolatedStorageSettings.ApplicationSettings.Contains(key))
                {

                    // When the ACCEPTED_WELCOME key is present
                    // we directly return true.

                    if (key.Equals(AppSettings.ACCEPTED_WELCOME))
                        return true;

                    value = IsolatedStorageSettings.ApplicationSettings[key];
                }
            }
            catch (Exception)
            {
                // Do NOT re-throw.
            }

            return value;
        }
        /// <summary>
        /// Writes the settings to the device
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private static void Write(string key, object value)
        {
            try
            {
                // Add would throw on an existing key, so existing entries are overwritten through
                // the indexer.
                if (!IsolatedStorageSettings.ApplicationSettings.Contains(key))
                {
                    IsolatedStorageSettings.ApplicationSettings.Add(key, value);
                }
                else
                {
                    IsolatedStorageSettings.ApplicationSettings[key] = value;
                }
            }
            catch (Exception)
            {
                // Do NOT re-throw.
            }
        }
    }
}
