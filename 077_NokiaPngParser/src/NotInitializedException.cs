using System;

namespace Nokia.PngParser
{
    /// <summary>
    /// Error in initlization of class;
    /// </summary>
    public class NotInitializedException : Exception
    {
        /// <summary>
        /// Error in initlization of class;
        /// </summary>
        public NotInitializedException(string message)
            : base(message)
        {
        }
    }
}
