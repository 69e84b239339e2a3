/*
 * Extension that reads a typed value from page state, or returns the given default when the key is
 * absent.
 */
using System.Collections.Generic;
namespace Drive.Utils
{
    public static class PageStateHelper
    {
        public static T GetValueOrDefault<T>(this IDictionary<string, object> state, string key, T defaultValue)
        {
            T result;
            if (state.ContainsKey(key))
            {
                // The value is cast to T with no conversion, so a stored value of another type
                // throws here.
                result = (T)state[key];
            }
            else
            {
                result = defaultValue;
            }
            return result;
        }
    }
}
