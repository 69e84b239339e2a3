using System;

namespace Nokia.PngParser
{
    /// <summary>
    /// Broken PNG file;
    /// </summary>
    public class ValidationException : Exception
    {
        /// <summary>
        /// Broken PNG file;
        /// </summary>
        public ValidationException(string message)
            : base(message)
        {

        }
    }
}
