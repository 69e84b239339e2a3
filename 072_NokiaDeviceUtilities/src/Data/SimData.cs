/*
 * Holds one SIM's identity fields, which are set once through the internal constructor, and
 * derives cached values from them the first time they are read. The MCC and BaseMSIN setters clear
 * the cached country code and the cached MSIN hash, so each one is recomputed from the current
 * value. GetSIMDataHash turns the query-string form of the object into a Base64 SHA-1 digest.
 * HasSIMDataChanged compares that digest with a previously stored one.
 */
using System;
using System.Text;
using Nokia.Device.Utilities.HelperFiles;
using System.Security.Cryptography;

namespace Nokia.Device.Utilities.Data
{
    public class SimData
    {
        /// <summary>
        /// CountryCode fills this lazily from deviceMcc, and null means it has not been looked up
        /// yet.
        /// </summary>
        private string countryCode = null;
        #region Constructors
        
        /// <summary>
        /// Home and network codes are kept apart, and assigning through the properties rather than
        /// the fields also resets the cached country code and MSIN hash.
        /// </summary>
        internal SimData(string strIMSI, string strHomeMCC, string strHomeMNC,
                            string strBaseMsin,
                            string strNetworkMCC, string strNetworkMNC)
        {
            IMSI = strIMSI;
            MCC = strHomeMCC;
            MNC = strHomeMNC;
            NetworkMCC = strNetworkMCC;
            NetworkMNC = strNetworkMNC;
            BaseMSIN = strBaseMsin;
        }
        #endregion

        #region SIM data

        #region IMSI (International Mobile Subscriber Identity)
        /// <summary>
        /// IMSI consists of Mobile Country Code + Mobile Network Code + Mobile Subscription Identification Number
        /// </summary>
        public string IMSI { get; private set; }
        #endregion

        #region MCC (Mobile Country Code)
        private string deviceMcc = null;

        /// <summary>
        /// Sets the MCC and resets the countrycode to null
        /// </summary>
        public string MCC
        {
            get
            {
                return deviceMcc;
            }
            private set
            {
                deviceMcc = value;
                countryCode = null;
            }
        }
        #endregion

        #region MNC (Mobile Network Code)
        public string MNC { get; private set; } 
        #endregion

        #region NetworkMCC
        public string NetworkMCC { get; private set; } 
        #endregion

        #region NetWorkMNC
        public string NetworkMNC { get; private set; } 
        #endregion

        #region MSIN
        private string baseMSIN = null;
        /// <summary>
        /// MSIN (the subscription identification number is the SIM identifying number)
        /// Resets the hashedMSIN to null if BaseMSIN resets
        /// </summary>
        public string BaseMSIN
        {
            get
            {
                return baseMSIN;
            }
            private set
            {
                baseMSIN = value;
                hashedMSIN = null;
            }
        } 
        #endregion

        #region HashedMSIN
        private byte[] hashedMSIN = null;
        public byte[] HashedMSIN
        {
            get
            {
                // The hash is computed once as the 20-byte SHA-1 of the MSIN's UTF-8 bytes and
                // reused until BaseMSIN is assigned again.
                if (hashedMSIN == null)
                {
                    SHA1Managed memberGues = new SHA1Managed();
                    hashedMSIN = memberGues.ComputeHash(System.Text.Encoding.UTF8.GetBytes(baseMSIN));
                }
                return hashedMSIN;
            }
        }
        #endregion

        #region CountryCode
        public string CountryCode
        {
            get
            {
                // If the convertor returns null, the cache stays empty, so the lookup runs again
                // on the next read.
                if (null == countryCode)
                {
                    MobileCountryCodeConvertor mobileCountryCode = new MobileCountryCodeConvertor();
                    countryCode = mobileCountryCode.GetMobileCountryCode(deviceMcc);
                }

                return countryCode;
            }

        }
        #endregion 

        #endregion        

        #region Methods
        /// <summary>
        /// The network MCC and MNC are not checked here; only the MSIN and the home MCC and MNC
        /// must be non-empty.
        /// </summary>
        public bool HasValidData()
        {
            return (!string.IsNullOrEmpty(this.BaseMSIN) &&
                    !string.IsNullOrEmpty(this.MCC) &&
                    !string.IsNullOrEmpty(this.MNC));
        }

        public string GetSIMDataHash()
        {
            string simHash = null;
            using (HashAlgorithm memberGues = new SHA1Managed())
            {
                // A SHA-1 digest is 20 bytes, so the Base64 result is always 28 characters, for
                // example ending in a single '=' pad.
                byte[] simbyte = memberGues.ComputeHash(System.Text.Encoding.UTF8.GetBytes(this.WriteAsQueryString()));
                simHash = Convert.ToBase64String(simbyte, 0, simbyte.Length);
            }

            return simHash;
        }

        public bool HasSIMDataChanged(string cacheData)
        {
            string simCurrData = this.GetSIMDataHash();

            // The comparison is ordinal and case-sensitive, so a null cacheData, or one not
            // produced by GetSIMDataHash, is reported as changed.
            if (simCurrData.Equals(cacheData) == true)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
