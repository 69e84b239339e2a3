/*
 * Data for one application bar menu item reported by the phone, shaped like the bar button: an
 * enabled flag, a zero-based index and a label held as Base64-encoded UTF-16 text in EncodedText.
 * Only the encoded form is listed in GetProperties, and Text converts on each read and write.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Runtime.Serialization;

namespace nokia.test.applicationtestlib.Playback
{
    [DataContract(Name = "ResponseFromPhoneApplicationBarMenuItem", Namespace = "http://www.vendor.example/UITestManager")]
    public class ResponseFromPhoneApplicationBarMenuItem : BaseItem
    {
        private bool _enabled;
        private string _encodedtext;
        private int _zeroBasedIndex;

        public ResponseFromPhoneApplicationBarMenuItem()
            : base()
        {
            // The Text assignment stores an empty string in EncodedText, which decodes back to "",
            // so the getter is usable before any label is set.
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
                return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
            }
            // Surrounding whitespace is trimmed before encoding, so "  Settings " reads back as
            // "Settings"; null throws at Trim.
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
