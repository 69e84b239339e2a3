/*
 * Holds the four strings of a SOAP fault reply. GotResponse copies FaultCode, Message, Status and
 * FaultString into the extras of the fault intent it sends to the caller.
 */
namespace com.tortatra.soap.exception
{
    public class FaultResponse
    {
        private string _faultCode;
        private string _faultString;
        private string _status;
        private string _message;

        /// <summary>
        /// Each field starts as "default", so an object whose setters were never called reports
        /// "default" rather than null.
        /// </summary>
        public FaultResponse() {
            _faultCode = "default";
            _faultString = "default";
            _status = "default";
            _message = "default";
        }

        /// <summary>
        /// The arguments are stored exactly as given, null included; there is no validation or
        /// trimming.
        /// </summary>
        public FaultResponse(string faultcode, string faultstring, string status, string message) {
            _faultCode = faultcode;
            _faultString = faultstring;
            _status = status;
            _message = message;
        }

        #region [ Setter and Getter Block ]

        /// <summary>
        /// Getter & Setter for FaultCode
        /// </summary>
        public string FaultCode
        {
            get
            {
                return _faultCode;
            }
            set
            {
                _faultCode = value;
            }
        }

        /// <summary>
        /// Getter & Setter for FaultString
        /// </summary>
        public string FaultString
        {
            get
            {
                return _faultString;
            }
            set
            {
                _faultString = value;
            }
        }

        /// <summary>
        /// Getter & Setter for Status
        /// </summary>
        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        /// <summary>
        /// Getter & Setter for Message
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }

        #endregion
    }
}
