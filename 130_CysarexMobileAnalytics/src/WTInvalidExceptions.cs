/*
 * Declares two unrelated exception types that both derive directly from Exception, not from
 * ArgumentException or from each other, so a catch clause for one type never catches the other.
 */
using System;

namespace Cysarex.Mobile.Analytics
{
    public class WTInvalidArgumentException : Exception
    {
        public WTInvalidArgumentException()
            : base() { }

        public WTInvalidArgumentException(string message)
            : base(message) { }

        /// <summary>
        /// The inner exception becomes InnerException, so the wrapped failure's stack trace stays
        /// available.
        /// </summary>
        public WTInvalidArgumentException(string message, Exception inner)
            : base(message, inner) { }
    }

    public class WTInvalidFilenameException : Exception
    {
        public WTInvalidFilenameException()
            : base() { }

        public WTInvalidFilenameException(string message)
            : base(message) { }

        public WTInvalidFilenameException(string message, Exception inner)
            : base(message, inner) { }
    }
}
