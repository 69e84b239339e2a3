/*
 * Declares a plain exception type whose constructors pass the message and inner exception
 * unchanged to System.Exception, adding nothing else.
 */
using System;

namespace Cysarex.Mobile.Analytics.QueueProcessing
{
    public class WTNETConnectionException : Exception
    {
        public WTNETConnectionException() : base() { }

        public WTNETConnectionException(string message) : base(message) { }

        public WTNETConnectionException(string message, Exception inner) : base(message, inner) { }
    }
}
