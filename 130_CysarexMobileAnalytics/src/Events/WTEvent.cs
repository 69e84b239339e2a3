using System;
using System.Linq;
using System.Net;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Cysarex.Mobile.Analytics;
using Cysarex.Mobile.Analytics.Utils;
using Cysarex.Mobile.Analytics.Storeage;


namespace Cysarex.Mobile.Analytics.Events
{
    [KnownTypeAttribute(typeof(WTEvent))]
    [DataContract(Name = "WT", Namespace = "http://wtdc.sdk/")]
    public class WTEvent : IWTStoreable 
    {
        [DataMember(Name = "A")]
        public string _creationTime = "";

        [DataMember(Name = "B")]
        public Dictionary<string, string> Data
        {
            get { return _Data; }
            set
            {
                _Data = value;
            }
        }

        [IgnoreDataMember]
        public string WT_ETS
        {
            // Returns null when "WT.ets" is absent, because TryGetValue overwrites the "" default.
            get { return GetStringDataByKey("WT.ets"); }
            // A null value throws here on ToString before AddOrReplace can skip it.
            set { AddOrReplace("WT.ets", value.ToString() ); }
        }

        [DataMember(Name = "C")]
        public int RetryCount
        {
            get { return _RetryCount; }
            set { _RetryCount = value; }
        }

        [DataMember(Name = "D")]
        public string ResponseCode
        {
            get { return _ResponseCode; }
            set { _ResponseCode = value; }
        }

        

        private const int MAX_QUERY_STRING_SIZE = 4096;
        private const int MAX_PARAM_VALUE_LENGTH = 512;
        private const int MAX_PARAM_KEY_LENGTH = 64;

        /// <summary>
        /// The setter removes and re-adds the key, so it overwrites without throwing on duplicates.
        /// </summary>
        private string this[string key]
        {
            get
            {

                return Data[key];
            }
            set
            {
                if (_Data.ContainsKey(key))
                    _Data.Remove(key);

                _Data.Add(key, value);
            }
        }

        private const string CREATION_TIME_NAME = "_WTEVT_CT_TS";
        private const string RETRY_COUNT = "_EVT_RT_";

        private Dictionary<String, String> _Data = new Dictionary<String, String>();
        private int _RetryCount;
        private String _ResponseCode;

        public WTEvent()
        {
            // A field initializer set _creationTime to "" just before this, so every new event
            // gets a fresh time-based name.
            if (_creationTime.Equals(""))
                _creationTime = WTTimeHelper.GetUniqueTimeBasedName();

        }


        /// <summary>
        /// Called by the IsoStore save method.  Need to add info about the current state of the object.
        /// </summary>
        /// <returns>Dictionary with all the data for serialization</returns>
        public Dictionary<String, String> GetObjectData()
        {
            // Copies the pairs so the two bookkeeping entries below never land in the live event
            // data. Add throws if _Data already holds either key.
            Dictionary<String, String> retVal = new Dictionary<string, string>(_Data);

            retVal.Add(CREATION_TIME_NAME, _creationTime);
            retVal.Add(RETRY_COUNT, Convert.ToString(_RetryCount));
          
            return retVal;
        }

        /// <summary>
        /// Called by the ISoStore Open method.  Need to set state of object from here.
        /// 
        /// NOTE!!!!
        /// THIS RIGHT NOW IS A DIRECT REFERENCE TO THE DICTIONARY WAS SERIALIZED AND READ FROM THE FILE
        /// 
        /// </summary>
        /// <param name="dataDic"></param>
        public void SetObjectData(Dictionary<String, String> dataDic)
        {
            // When the key is missing, TryGetValue leaves _creationTime null, so uniqueName()
            // returns null for this event.
            if (dataDic.TryGetValue( CREATION_TIME_NAME, out _creationTime) == false)
                WTLogger.e("During deserlization of the object, the file didn't contain the key:_WTEVT_CT_TS used for setting the unique name");


            string retryCountString;
            if (dataDic.TryGetValue(RETRY_COUNT, out retryCountString) == false)
            {
                WTLogger.e("During deserlization of the object, the file didn't contain the key:_WTEVT_CT_TS used for setting the unique name");
                _RetryCount = 0;
            }
            else
            {
                // Convert.ToInt32 throws FormatException if the stored text is not a whole number.
                _RetryCount = Convert.ToInt32(retryCountString);
            }

            // Both bookkeeping keys are removed before the dictionary is adopted, so they never
            // reach the query string. The caller's dictionary becomes _Data itself, and later
            // edits show up in both.
            dataDic.Remove(CREATION_TIME_NAME);
            dataDic.Remove(RETRY_COUNT);
            _Data = dataDic;

      
        }


        #region IWTStoreable Methods
        public String uniqueName()
        {
            return _creationTime;
        }
        #endregion

        /// <summary>
            /// Adds or replaces and entry in the event key-value pairs.
            /// </summary>
            /// <param name="key">(string is 64 bytes or less) Case sensitive. Reserved characters: ?  &  =  '  "  empty space String values are UTF-8 encoded by this method.</param>
        /// <param name="value">(string is 512 bytes of less)</param>
        public void AddOrReplace(string key, string value, bool enforceParamValidation = false)
        {
            // Null or empty keys and values are silently ignored, even when validation is off.
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
            {
                return;
            }

            if (enforceParamValidation)
            {
                // The current size is measured before adding. The check runs against the encoded
                // length of the whole existing query.
                int querySize = QueryStringLength();
                AddAndEnforceLimitations(key, value, querySize);
            }
            else
            {
                this[key] = value;
            }

        }




        public void AddOrReplace(KeyValuePair<String, String> kvp, bool enforceParamValidation= false)
        {
            AddOrReplace(kvp.Key, kvp.Value, enforceParamValidation);
        }
        public void AddOrReplaceAll(Dictionary<String, String> Data, bool enforceParamValidation= false)
        {
            // The running length is carried through the loop rather than measured again for each
            // pair. For example, 4000 plus a 60-character pair becomes 4060, and that is passed to
            // the next pair.
            int currQueryLength = QueryStringLength();
            foreach ( KeyValuePair<String, String> kvp in Data)
            {
                if (enforceParamValidation)
                {
                    currQueryLength = AddAndEnforceLimitations(kvp.Key, kvp.Value, currQueryLength);
                }
                else
                {
                    this[kvp.Key] = kvp.Value;
                }

            }
        }


        /// <summary>
        /// Returns the query length after the attempt. If the pair is dropped, it returns the
        /// unchanged size. Key and value limits apply to the URL-encoded form, so "a b" counts as 5
        /// characters ("a%20b").
        /// </summary>
        private int AddAndEnforceLimitations(string key, string value, int QueryStringSize)
        {
            int newQueryStringSize = QueryStringSize;


            if (string.IsNullOrEmpty(key))
            {
                return newQueryStringSize;
            }
            if (value == null)
            {
                value = "";
            }

            string encodedKey = keyEncoder(key);
            string encodedValue = valueEncoder(value);


            if (encodedKey.Length > MAX_PARAM_KEY_LENGTH)
            {
                WTLogger.e("Dropping custom key/value because key.Length after encoding is greater than " + MAX_PARAM_KEY_LENGTH + ".  Encoded key = " + encodedKey);
                return newQueryStringSize;
            }

            if (encodedValue.Length > MAX_PARAM_VALUE_LENGTH)
            {
                WTLogger.e("Dropping custom key/value because value.Length after encoding is greater than " + MAX_PARAM_VALUE_LENGTH + ".  Encoded key = " + encodedKey + ", Encoded value =" + encodedValue);
                return newQueryStringSize;
            }

            // key already exists, Need to remove the old one first, then try to add the parameter.
            if (Data.ContainsKey(key))
            {
                KeyValuePair<string, string> existingParam = Data.Where(a => a.Key == key).First();
                Data.Remove(key);
                // The length is measured again after the old pair is removed, so the replacement
                // is compared against a query without it.
                newQueryStringSize = QueryStringLength();
                // An empty value on an existing key works as a delete.
                if (string.IsNullOrEmpty(value))
                    return newQueryStringSize;



                // This estimate counts only the encoded key and value, not the "=" or "&" the real
                // query adds. Real length can therefore exceed the estimate by up to 2 per pair.
                int candidatequerySize = newQueryStringSize + encodedKey.Length + encodedValue.Length;


                if (candidatequerySize > MAX_QUERY_STRING_SIZE)
                {
                    // Restores the previous pair when the replacement would not fit, so a rejected
                    // update keeps the old value.
                    AddOrReplace(existingParam.Key, existingParam.Value);
                    WTLogger.e("Dropping custom key/value because adding it to the hit would make the query length greater than " + MAX_QUERY_STRING_SIZE + ".  Encoded key = " + encodedKey + ", Encoded value =" + encodedValue);
                    return newQueryStringSize;
                }
                else
                {
                    // Non-validating overload, so this call does not recurse into the limit
                    // checks.
                    AddOrReplace(key, value);
                    newQueryStringSize = candidatequerySize;
                }

            }
            else
            {
                int candidatequerySize = newQueryStringSize + encodedKey.Length + encodedValue.Length;
                if (candidatequerySize <= MAX_QUERY_STRING_SIZE)
                {
                    AddOrReplace(key, value);
                    newQueryStringSize = candidatequerySize;

                }
                else
                {
                    WTLogger.e("Dropping custom key/value because adding it to the hit would make the query length greater than " + MAX_QUERY_STRING_SIZE + ".  Encoded key = " + encodedKey + ", Encoded value =" + encodedValue);
                }
            }
            return newQueryStringSize;
        }
        /// <summary>
        ///  Formats (URL Encodes) and joins all the key-value pairs in the CustomParameters list.
        /// </summary>
        /// <returns>A query string for the HTTPWebRequest.</returns>
        public string GetQueryString()
        {
            if (_Data == null || _Data.Count == 0)
                return "";

            StringBuilder sb = new StringBuilder();

            int numParams = _Data.Count;

            foreach (KeyValuePair<string, string> kvp in _Data)
            {
                string encodedKey = keyEncoder(kvp.Key);
                string encodedValue = valueEncoder(kvp.Value);


                sb.Append(encodedKey + "=" + encodedValue);

                // Appends "&" between pairs only, with no trailing separator. With 3 pairs, that
                // means 2 ampersands.
                if (--numParams > 0)
                    sb.Append("&");




            }


            return sb.ToString();
        }

        /// <summary>
        /// Looks up a data item based on a key. 
        /// </summary>
        /// <param name="key">The key to lookup data by.</param>
        /// <returns>String associated with a key or null if the key is not found</returns>
        public String GetStringDataByKey(String key)
        {
            String retVal = "";
            Data.TryGetValue(key, out retVal);
            return retVal;
        }

        /// <summary>
        /// Looks up a data item based on a key. 
        /// </summary>
        /// <param name="key">The key to lookup data by.</param>
        /// <returns>Int associated with a key or 0 if the key is not found</returns>
        public int GetIntDataByKey(string key)
        {
            int retVal;
            if (!int.TryParse(GetStringDataByKey(key), out retVal))
            {
                retVal = 0;
            }
            return retVal;

        }

        /// <summary>
        /// Returns the length of the query string containing all the event data.
        /// </summary>
        /// <returns>Length of the query string.</returns>
        public int QueryStringLength()
        {
            // Builds the full encoded string each time, so every validated add costs one complete
            // encode of all the data.
            return GetQueryString().Length;
        }

        public string valueEncoder(string p)
        {
            if (p == null)
                return "";
            var s = HttpUtility.UrlEncode(p);
            // UrlEncode turns spaces into "+", and this changes them to "%20".
            return (s.Replace("+", "%20"));
        }

        public string keyEncoder(string p)
        {
            if (p == null)
                return "";
            var s = HttpUtility.UrlEncode(p);
            return (s.Replace("+", "%20"));
        }


        internal bool isValidHit()
        {
            bool brokenHit = false;

            brokenHit |= !isKeyValueValid("dcsuri");
            brokenHit |= !isKeyValueValid("WT.co_f");

            return !brokenHit;
        }

        private bool isKeyValueValid(String key)
        {
            // A hit is valid only when both "dcsuri" and "WT.co_f" are present as keys. Their
            // values are not checked.
            if (Data.ContainsKey(key) && !string.IsNullOrEmpty(key))
                return true;
            return false;
        }



    }
}
