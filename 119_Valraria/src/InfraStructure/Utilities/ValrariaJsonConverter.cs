using Newtonsoft.Json;
using System;

namespace Valraria.InfraStructure.Utilities
{
    /// <summary>
    /// Turns server JSON text into typed objects with Json.NET.
    /// </summary>
    public class ValrariaJsonConverter
    {
        /// <summary>
        /// Generic method to convert a Json into an object passed as argument
        /// </summary>
        /// <typeparam name="T">Type of the entry and return object</typeparam>
        /// <param name="strResponse">String represents the response the server gave</param>
        /// <returns>Wanted object typified</returns>
        public static T Deserialize<T>(string strResponse) where T : class
        {
            // Null or empty input gives null instead of a parser error, so callers must check for
            // null.
            if (string.IsNullOrEmpty(strResponse))
            {
                return null;
            }

            try
            {
                // Malformed JSON is rethrown to the caller unchanged, unlike the storage helpers
                // that swallow errors.
                return JsonConvert.DeserializeObject<T>(strResponse);
            }
            catch (Exception)
            {
                throw;
            }
        }


         /// <summary>
        /// Generic method to convert a Json into an object passed as argument
        /// </summary>
        /// <typeparam name="T">Type of the entry and return object</typeparam>
        /// <param name="strResponse">String represents the response the server gave</param>
        /// <returns>Wanted object typified</returns>
        public static T Deserialize<T>(string strResponse, JsonSerializerSettings settings) where T : class
        {
            // Same rules as the overload without settings; the given settings only change how
            // Json.NET maps the text.
            if (string.IsNullOrEmpty(strResponse))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(strResponse, settings);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
