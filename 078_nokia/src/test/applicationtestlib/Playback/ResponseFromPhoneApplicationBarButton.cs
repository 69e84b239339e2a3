/*
 * Data for one application bar button reported by the phone: its enabled state, zero-based index
 * and label. The label is kept only as Base64 of its UTF-16 bytes in EncodedText, which is the
 * form GetProperties lists, and Text encodes or decodes on each access.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Runtime.Serialization;

namespace nokia.test.applicationtestlib.Playback
{
    [DataContract(Name = "ResponseFromPhoneApplicationBarButton", Namespace = "http://www.vendor.example/UITestManager")]
    public class ResponseFromPhoneApplicationBarButton : BaseItem
    {

        private bool _enabled;
        private string _encodedtext;
        private int _zeroBasedIndex;
        /// <summary>
        /// Setting Text to "" makes EncodedText an empty string, so the Text getter works on a new
        /// instance instead of passing null to FromBase64String.
        /// </summary>
        public ResponseFromPhoneApplicationBarButton() :base()
        {
            Text = "";
        }

        public bool Enabled
        {
            get { return this._enabled; }
            set { this._enabled = value; }
        }

        public string Text
        {
            get
            {
                byte[] bytes = Convert.FromBase64String(EncodedText);
                return Encoding.Unicode.GetString(bytes,0, bytes.Length);
                
            }
            // Trims before encoding, so " OK " is stored as "TwBLAA==" and reads back as "OK"; a
            // null value throws at Trim.
            set { EncodedText = Convert.ToBase64String(Encoding.Unicode.GetBytes(value.Trim())); }
        }

        public string EncodedText
        {
            get { return this._encodedtext; }
            set { this._encodedtext = value; }
        }
        public int ZeroBasedIndex
        {
            get { return this._zeroBasedIndex; }
            set { this._zeroBasedIndex = value; }
        }

        protected override IList<string> GetProperties()
        {
            IList<string> retVal = base.GetProperties();
            retVal.Add("Enabled");
            retVal.Add("EncodedText");
            retVal.Add("ZeroBasedIndex");
            return retVal;
        }
    }
}
