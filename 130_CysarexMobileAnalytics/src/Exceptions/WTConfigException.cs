/*
 * Declares an exception type that adds no state; each of its three constructors only forwards its
 * arguments to System.Exception.
 */
using System;

namespace Cysarex.Mobile.Analytics.Exceptions
{
    public class WTConfigException : Exception
    {
        public WTConfigException()
            : base() { }

        public WTConfigException(string message)
            : base(message) { }

        public WTConfigException(string message, Exception inner)
            : base(message, inner) { }
    }
}
