using System.Collections.Generic;
using Microsoft.Phone.Shell;
using Nokia.Maps.Navigation;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// What the app keeps over a tombstone, in the phone application service's state: the last map page's
    /// message and the pages' keys.
    /// </summary>
    public static class Storage
    {
        private const string StateKey = "Storage.State";
        private const string TombstonePrefix = "Storage.Tombstone.";

        private static IDictionary<string, object> State
        {
            get { return PhoneApplicationService.Current.State; }
        }

        public static NavigationMessage GetState()
        {
            object value;
            return State.TryGetValue(StateKey, out value) ? value as NavigationMessage : null;
        }

        public static void SetState(NavigationMessage message)
        {
            State[StateKey] = message;
        }

        public static void SetTombstoneKey(string key, string value)
        {
            State[TombstonePrefix + key] = value;
        }

        public static T GetTombstoneValue<T>(string key, T defaultValue)
        {
            object value;
            return State.TryGetValue(TombstonePrefix + key, out value) && value is T ? (T)value : defaultValue;
        }

        public static T GetPersistentKey<T>(string key, T defaultValue)
        {
            return GetTombstoneValue(key, defaultValue);
        }

        public static void SetPersistentKey<T>(string key, T value)
        {
            State[TombstonePrefix + key] = value;
        }

        public static void ClearTombstoneKey(string key)
        {
            State.Remove(TombstonePrefix + key);
        }
    }
}
