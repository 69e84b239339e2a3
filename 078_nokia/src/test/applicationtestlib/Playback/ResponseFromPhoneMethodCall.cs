/*
 * Response carrying the outcome of a method call made on the phone: a return value, its type name,
 * and an exception with its type name. Each is kept as Base64 of its trimmed UTF-16 text in an
 * Encoded property, and only those encoded properties are listed in GetProperties. The plain
 * string properties encode on write and decode on read, and read a null encoded value as empty
 * text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;


using System.Collections.Generic;

namespace nokia.test.applicationtestlib.Playback
{
    [DataContract(Name = "ResponseFromPhoneMethodCall", Namespace = "http://www.vendor.example/UITestManager")]
    public class ResponseFromPhoneMethodCall : ResponseFromPhoneBase
    {
        private string _encodedreturnvalue;
        private string _encodedreturnvaluetype;
        private string _encodedexception;
        private string _encodedexceptiontype;

        public ResponseFromPhoneMethodCall()
            : base()
        {
            // Stores null in EncodedReturnValue, since empty text counts as blank for the setter.
            ReturnValue = "";
        }

        public string ReturnValue
        {
            get
            {
                // A null EncodedReturnValue, as stored for empty text, reads back as empty text.
                if (EncodedReturnValue == null)
                {
                    return string.Empty;
                }
                byte[] bytes = Convert.FromBase64String(EncodedReturnValue);
                return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
            }
            set 
            {
                // Blank input, whether null, empty or whitespace only, is stored as null; other
                // text is trimmed first, so "  42 " reads back as "42".
                if (!string.IsNullOrWhiteSpace(value))
                {
                    EncodedReturnValue = Convert.ToBase64String(Encoding.Unicode.GetBytes(value.Trim()));
                }
                else
                {
                    EncodedReturnValue = null;
                }

            }
        }

        public string ReturnValueType
        {
            get
            {
                if (EncodedReturnValueType == null)
                {
                    return string.Empty;
                }
                byte[] bytes = Convert.FromBase64String(EncodedReturnValueType);
                return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
            }
            set 
            {
                // Follows the same rule as ReturnValue: blank input becomes null, and other text
                // is trimmed and encoded.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    EncodedReturnValueType = Convert.ToBase64String(Encoding.Unicode.GetBytes(value.Trim()));
                }
                else
                {
                    EncodedReturnValueType = null;
                }
            }
        }

        public string Exception
        {
            get 
            {
                if (EncodedException == null)
                {
                    return string.Empty;
                }
                byte[] bytes = Convert.FromBase64String(EncodedException);
                return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
            }
            // Unlike the return value setters there is no blank check: "" is stored as an empty
            // string, which still reads back as "", and null throws at Trim. The encoded field
            // starts null, so Exception reads as empty until it is set.
            set { EncodedException = Convert.ToBase64String(Encoding.Unicode.GetBytes(value.Trim())); }
        }

        public string ExceptionType
        {
            get 
            {
                if (EncodedExceptionType == null)
                {
                    return string.Empty;
                }
                byte[] bytes = Convert.FromBase64String(EncodedExceptionType);
                return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
            }
            // Same as Exception: null throws at Trim and "" is stored as an empty encoded string.
            set { EncodedExceptionType = Convert.ToBase64String(Encoding.Unicode.GetBytes(value.Trim())); }
        }



        /// <summary>
        /// When assigned directly, these must hold null or valid Base64, otherwise the decoding
        /// getter throws FormatException.
        /// </summary>
        public string EncodedReturnValue
        {
            get { return this._encodedreturnvalue; }
            set { this._encodedreturnvalue = value; }
        }

        public string EncodedReturnValueType
        {
            get { return this._encodedreturnvaluetype; }
            set { this._encodedreturnvaluetype = value; }
        }

        public string EncodedException
        {
            get { return this._encodedexception; }
            set { this._encodedexception = value; }
        }

        public string EncodedExceptionType
        {
            get { return this._encodedexceptiontype; }
            set { this._encodedexceptiontype = value; }
        }


        protected override IList<string> GetProperties()
        {
            IList<string> retVal = base.GetProperties();
            retVal.Add("EncodedReturnValue");
            retVal.Add("EncodedReturnValueType");
            retVal.Add("EncodedException");
            retVal.Add("EncodedExceptionType");
            return retVal;
        }
    }
}
