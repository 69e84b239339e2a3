/*
 * Persists per-language training progress in the isolated storage application settings. Two
 * collections are kept: the languages whose first-time training finished, and a session number per
 * language. Both are keyed by ModelController.Instance.ModelLanguage. LoadSettings replaces the
 * in-memory collections with the stored ones, so it has to run before any setter; otherwise a save
 * writes fresh empty collections over stored data. The getters read only the in-memory copies.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using VoiceActivationRuntime;

namespace VoiceActivationUI.Utils
{
    class Settings
    {
        public static bool IsFirstTrainingComplete()
        {
            // First training counts as done when FTU finished for the current language or when a
            // user model exists at index 0.
            return _ftuModels.Contains(ModelController.Instance.ModelLanguage) || ModelController.Instance.UserModelExists(ModelController.ModelType.User, 0);
        }

        public static bool IsFtuCompleted()
        {
            return _ftuModels.Contains(ModelController.Instance.ModelLanguage);
        }

        public static bool HasFtuBeenCompletedInSomeLanguage()
        {
            return _ftuModels.Count > 0;
        }

        public static void SetSessionNumber(int number)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

            if (!_sessionNumbers.ContainsKey(ModelController.Instance.ModelLanguage))
            {
                _sessionNumbers.Add(ModelController.Instance.ModelLanguage, number);
            }
            else
            {
                _sessionNumbers[ModelController.Instance.ModelLanguage] = number;
            }
            // The key is added only when it is absent, because Add fails on a key that already
            // exists.
            if (!settings.Contains(_sessionKey))
            {
                settings.Add(_sessionKey, _sessionNumbers);
               
            }
            settings.Save();

        }

        public static void SetFtuModel(bool state)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

            if (state)
            {
                if (!_ftuModels.Contains(ModelController.Instance.ModelLanguage))
                {
                    _ftuModels.Add(ModelController.Instance.ModelLanguage);
                }
                if (!settings.Contains(_ftuModelKey))
                {
                    // This empty string placeholder is replaced by the list a few lines below.
                    settings.Add(_ftuModelKey, "");

                }
            }
            else
            {
                if (_ftuModels.Contains(ModelController.Instance.ModelLanguage))
                {
                    _ftuModels.Remove(ModelController.Instance.ModelLanguage);
                }
            }

            // Runs in both branches, so removing a language is saved too.
            settings[_ftuModelKey] = _ftuModels;
            settings.Save();
        }

        public static int GetSessionNumber()
        {
            // Languages with no stored entry default to session 1.
            return _sessionNumbers.ContainsKey(ModelController.Instance.ModelLanguage)?_sessionNumbers[ModelController.Instance.ModelLanguage]:1;
        }

        /// <summary>
        /// Loads the settings at the initial start only
        /// </summary>
		public static void LoadSettings()
        {
            // always call settings before writing settings, otherwise you might wipe a previously stored value
            // e.g. during in-app updates
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            
            if (settings.Contains(_ftuModelKey))
            {
                // The cast throws if the stored value under this key is not a List<string>.
                _ftuModels = (List<string>)settings[_ftuModelKey];
            }
            if (settings.Contains(_sessionKey))
            {
                _sessionNumbers = ( Dictionary<string, int >)settings[_sessionKey];
            }
			
        }

        /// <summary>
        /// These storage keys must stay the same across runs, or previously saved progress is no
        /// longer found.
        /// </summary>
        private static string _ftuModelKey = "ftuModelExists";
        
        private static List<string> _ftuModels = new List<string>();
        
        private static string _sessionKey = "sessionNumbers";
        
        private static Dictionary<string, int> _sessionNumbers = new Dictionary<string, int>();
    }
}
