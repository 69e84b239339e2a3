/*
 * Stores, reads and deletes values under string tokens in the application's isolated storage
 * settings dictionary, fetching that dictionary again on every call. Insert rejects null data and
 * overwrites an existing token, Select casts the stored value back to the requested type, and
 * Remove reports whether the token was present. Insert, Select and Remove turn any exception into
 * false or default(T), while Clear lets exceptions propagate to the caller.
 */
using System.IO.IsolatedStorage;
using System;

namespace Valraria.InfraStructure.Utilities.DataStorage
{
    public class PersistentDataStorage
    {
        public static bool Insert(string token, object data)
        {
            if (data == null)
            {
                return false;
            }

            try
            {
                var settings = IsolatedStorageSettings.ApplicationSettings;

                // Indexer assignment replaces an existing entry and Add is reached only for a new
                // token, so inserting the same token twice keeps just the last value.
                if (settings.Contains(token))
                {
                    settings[token] = data;
                }
                else
                {
                    settings.Add(token, data);
                }

                return true;
            }
            catch (Exception)
            {
                // Nothing to do, exception was captured.
                return false;
            }
        }

        public static T Select<T>(string token)
        {
            try
            {
                var settings = IsolatedStorageSettings.ApplicationSettings;

                if (!settings.Contains(token))
                {
                    return default(T);
                }

                // A stored value of another type makes this cast throw, and the catch turns that
                // into default(T), so a type mismatch looks the same to callers as a missing
                // token.
                var result = (T)settings[token];
                return result;
            }
            catch (Exception)
            {
                // Nothing to do, exception was captured.
                return default(T);
            }
        }

        public static bool Remove(string token)
        {
            try
            {
                var settings = IsolatedStorageSettings.ApplicationSettings;

                if (settings.Contains(token))
                {
                    settings.Remove(token);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // Nothing to do, exception was captured.
                return false;
            }
        }

        public static void Clear()
        {
            var settings = IsolatedStorageSettings.ApplicationSettings;
            settings.Clear();
        }
    }
}
