using System.Text;

namespace com.tortatra.http
{
    /// <summary>
    /// IOException that carries one of the type codes below plus an optional HTTP status code and
    /// response body. ErrorContent is never null unless the four-argument constructor receives
    /// null.
    /// </summary>
    public class BHttpException : System.IO.IOException
    {

        // when there is an error from native http layer
        public const int CONNECTION_ERROR = 16;

        // when time out occurs
        public const int CONNECTION_TIME_OUT = 22;

        // at some error cases, there is no need to retry.
        // one of case is that cookies are invalid.
        public const int CONNECTION_NO_RETRY = 23;

        // various error types from http response code
        public const int HTTP_REDIRECT = 24;

        /// <summary>
        /// These codes identify the error class; the actual HTTP status travels separately in
        /// StatusCode.
        /// </summary>
        public const int UNAUTHORIZED = 25;

        public const int FORBIDDEN = 26;

        public const int HTTP_CONNECTION_ERROR = 27;

        /// <summary>
        /// This exception type must be used when a certificate of type SSL is intalled on the phone and 
        /// the exception type is SSLPeerUnverifiedException. It indicates that the verification of the identity 
        /// of the server has failed.
        /// </summary>
        public const int SSL_PEER_UNVERIFIED_ERROR = 28;

        public const int PRECONDITION_FAILED = 29;
        private int _exceptionType;
        private int _nStatusCode;
        private string _errorContent;

        public virtual int ExceptionType
        {
            get
            {
                return _exceptionType;
            }
        }

        public virtual int StatusCode
        {
            get
            {
                return _nStatusCode;
            }
        }

        public virtual string ErrorContent
        {
            get
            {
                return _errorContent;
            }
        }

        /// <summary>
        /// StatusCode stays 0 here, while the message constructors without a status set it to -1.
        /// </summary>
        public BHttpException(int a_ErrorType)
        {
            _exceptionType = a_ErrorType;
            _errorContent = new StringBuilder().ToString();
        }

        public BHttpException(int a_ErrorType, int a_StatusCode)
        {
            _exceptionType = a_ErrorType;
            _nStatusCode = a_StatusCode;
            _errorContent = new StringBuilder().ToString();
        }

        public BHttpException(int a_ErrorType, string a_Message) :
            base(a_Message)
        {
            _exceptionType = a_ErrorType;
            // -1 marks that no HTTP status code was received.
            _nStatusCode = -1;
            _errorContent = new StringBuilder().ToString();
        }

        public BHttpException(int a_ErrorType, int a_StatusCode, string a_Message) :
            base(a_Message)
        {
            _exceptionType = a_ErrorType;
            _nStatusCode = a_StatusCode;
            _errorContent = new StringBuilder().ToString();
        }
        public BHttpException(int a_ErrorType, int a_StatusCode, string a_Message, string a_error_content) :
            base(a_Message)
        {
            _exceptionType = a_ErrorType;
            _nStatusCode = a_StatusCode;
            _errorContent = a_error_content;
        }

    }
}
