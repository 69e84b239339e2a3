using System;

namespace com.tortatra.http
{
    /// <summary>
    /// Thrown by send for 301 and 307 replies, and still caught as a BHttpException.
    /// </summary>
    class HttpRedirectException : BHttpException
    {
        /**
         * Construct a HttpRedirectException
         * @param aErrorType the error type
         */
        public HttpRedirectException(int aErrorType) : base(aErrorType) { }

        /**
         * Construct a HttpRedirectException
         * @param aErrorType the error type
         * @param a_Message the error message
         */
        public HttpRedirectException(int a_ErrorType, String a_Message) : base(a_ErrorType, a_Message) { }
    }
}
