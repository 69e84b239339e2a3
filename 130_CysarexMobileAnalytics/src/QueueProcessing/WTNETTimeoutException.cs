/*
 * Declares an exception type with no members beyond three constructors, each handing its arguments
 * straight to System.Exception without any checks.
 */
using System;

namespace Cysarex.Mobile.Analytics.QueueProcessing
{
    public class WTNETTimeoutException : Exception
    {
        public WTNETTimeoutException()
            : base() { }

        public WTNETTimeoutException(string message)
            : base(message) { }

        public WTNETTimeoutException(string message, Exception inner)
            : base(message, inner) { }
    }
}
