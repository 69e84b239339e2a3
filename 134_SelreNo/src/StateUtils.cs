/*
 * Static helpers that read and write entries in a string-keyed object dictionary, such as page
 * state, without throwing on missing keys or duplicate adds.
 */
using System.Collections.Generic;

namespace SelreNo
{
    public class StateUtils
    {
        /// <summary>
        /// Overwrites the value when the key exists and adds it otherwise, so calling twice with
        /// the same key replaces the value instead of throwing.
        /// </summary>
        public static void PreserveState(IDictionary<string, object> stateDict, string strKey, object strValue)
        {
            if (stateDict.ContainsKey(strKey))
            {
                stateDict[strKey] = strValue;
            }
            else
            {
                stateDict.Add(strKey, strValue);
            }
        }

        /// <summary>
        /// Returns the stored value, which may itself be null, or the given default when the key is
        /// absent.
        /// </summary>
        public static object RestoreState(IDictionary<string, object> stateDict, string strKey, object strDefaultValue)
        {
            if (stateDict.ContainsKey(strKey))
            {
                return stateDict[strKey];
            }
            else
            {
                return strDefaultValue;
            }
        }

        public static void RemoveState(IDictionary<string, object> stateDict, string strKey)
        {
            if (stateDict.ContainsKey(strKey))
            {
                stateDict.Remove(strKey);
            }
        }

        /// <summary>
        /// Unlike RemoveState, this reports whether anything was removed; a missing key gives
        /// false.
        /// </summary>
        public static bool RemoveKey(IDictionary<string, object> stateDict, string strKey)
        {
            return stateDict.Remove(strKey);
        }
    }
}
