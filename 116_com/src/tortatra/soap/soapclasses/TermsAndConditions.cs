using System.Linq;

namespace com.tortatra.soap.soapclasses
{
    /// <summary>
    /// Terms text returned by getTermsAndConditions. The default constructor gives version "0.0"
    /// and "default" for language and text; the caller receives these values as VersionID, Lang and
    /// Text extras.
    /// </summary>
    public class TermsAndConditions
    {
        // versionId of the terms and conditions
        private string _versionId;
        // Language of the terms and conditions.
        private string _lang;
        // text of the terms and conditions.
        private string _text;
        
        #region[ Initialisation Block ]

        /// <summary>
        /// default constructor for termsAndConditions object.
        /// </summary>
        /// 
        public TermsAndConditions() {
            _versionId = "0.0";
            _lang = "default";
            _text = "default";
        }

        /// <summary>
        /// constructor with versionId_lang_text.
        /// </summary>
        /// <param name="versionId">Current version ID of terms and conditions received from server<param>
        /// <param name="lang">Language of the text read from server<param>
        /// <param name="text">text of the terms and conditions read from server<param>
        public TermsAndConditions(string versionId, string lang, string text) {
            _versionId = versionId;
            _lang = lang;
            _text = text;
        }

        #endregion

        #region [ Setter and Getter Block ]

        /// <summary>
        /// Getter & Setter for VersionId
        /// </summary>
        public string VersionID
        {
            get
            {
                return _versionId;
            }
            set
            {
                _versionId = value;
            }
            
        }

        /// <summary>
        /// Getter & Setter for Lang
        /// </summary>
        public string Lang
        {
            get
            {
                return _lang;
            }
            set
            {
                _lang = value;
            }
        }

        /// <summary>
        /// Getter & Setter for Text
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }

        #endregion
    }
}
