/*
 * Keeps a registry of named parameters whose values are computed on demand by delegates. Callers
 * register a delegate by key and can wrap it so that its first result is stored and reused. Values
 * are read one at a time through getValue or all together through AllParameters, which calls each
 * delegate as the sequence is enumerated.
 */
using System;
using System.Collections.Generic;

namespace Cysarex.Mobile.Analytics.Events
{
    public class WTParamsBase
    {
        private readonly Dictionary<string, Func<string>> CalculatedParams = new Dictionary<string, Func<string>>();
        /// <summary>
        /// Holds results for cached parameters only; nothing shown here ever removes an entry.
        /// </summary>
        private readonly Dictionary<string, string> CachedValues = new Dictionary<string, string>();
        private readonly object padLock = new object();

        public IEnumerable<KeyValuePair<string, string>> AllParameters
        {
            get
            {
                // Lazy: each value is computed as the sequence is walked, in the dictionary's
                // enumeration order.
                foreach (KeyValuePair<string, Func<string>> keyValuePair in CalculatedParams)
                {
                    yield return new KeyValuePair<string, string>(keyValuePair.Key, getValue(keyValuePair.Key));
                }
            }
        }


        protected void AddParam(string key, Func<string> calculatedParam, bool cacheResults = false)
        {
            Func<string> objectToAdd = calculatedParam;

            // The wrapper looks the key up in CachedValues before it ever calls the original
            // delegate.
            if (cacheResults)
                objectToAdd = () => QueryOnce(key, calculatedParam);

            AddMe(key, objectToAdd);
        }

        private void AddMe(string key, Func<string> calculatedParam)
        {
            // Removing first means a second registration replaces the first instead of making
            // Dictionary.Add throw on the duplicate key.
            if (CalculatedParams.ContainsKey(key))
            {
                CalculatedParams.Remove(key);
            }
            CalculatedParams.Add(key, calculatedParam);
        }

        protected void RemoveParam(string key)
        {
            if (CalculatedParams.ContainsKey(key))
            {
                CalculatedParams.Remove(key);
            }
        }

        private string QueryOnce(string key, Func<string> calculatedParam)
        {
            // The lock makes check, compute and store one step, so two threads cannot both run the
            // delegate and then collide on Add.
            lock (padLock)
            {
                string cachedResult;
                if (CachedValues.TryGetValue(key, out cachedResult))
                    return cachedResult;

                cachedResult = calculatedParam();
                CachedValues.Add(key, cachedResult);
                return cachedResult;
            }
        }

        public String getValue(String key)
        {
            Func<string> keyFunc;
            String returnVal = "";

            if (CalculatedParams.TryGetValue(key, out keyFunc))
            {
                returnVal = keyFunc();
            }
            else
            {
                // An unknown key is logged and answered with an empty string rather than an
                // exception.
                WTLogger.e("unknown parameters key given @ WTParamsCommon", null);
            }

            return returnVal;
        }

    }
}
