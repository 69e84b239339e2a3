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
         * @param arg0 the error message
         */
        public HttpRedirectException(int a_ErrorType, String arg0) : base(a_ErrorType, arg0) { }
    }
}
