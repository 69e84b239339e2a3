/*
 * Keeps values under string tokens in the PhoneApplicationService state dictionary, which holds
 * data for the current application session rather than in durable storage. Insert rejects null and
 * overwrites existing tokens, Select casts the value back to the requested type, Remove reports
 * whether the token existed, and Clear empties the whole dictionary. Every method swallows
 * exceptions, returning false or default(T), or doing nothing in Clear.
 */
using Microsoft.Phone.Shell;
using System;

namespace Valraria.InfraStructure.Utilities.DataStorage
{
    public class TransientDataStorage
    {
        public static bool Insert(string token, object data)
        {
            if (data == null)
            {
                return false;
            }

            try
            {
                // PhoneApplicationService.Current is read on each call, so any exception raised
                // while reaching the state dictionary is caught below and reported as false.
                var state = PhoneApplicationService.Current.State;

                if (state.ContainsKey(token))
                {
                    state[token] = data;
                }
                else
                {
                    state.Add(token, data);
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
                var state = PhoneApplicationService.Current.State;

                if (!state.ContainsKey(token))
                {
                    return default(T);
                }

                // If the stored value has another type, this cast throws and the method returns
                // default(T); for a value type such as int that result is 0, which callers cannot
                // tell apart from an absent token.
                var result = (T)state[token];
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
                var state = PhoneApplicationService.Current.State;

                if (state.ContainsKey(token))
                {
                    state.Remove(token);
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
            try
            {
                var state = PhoneApplicationService.Current.State;
                state.Clear();
            }
            catch (Exception)
            {
                // Nothing to do, exception was captured.
            }
        }
    }
}
