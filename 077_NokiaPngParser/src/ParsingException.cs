using System;

namespace Nokia.PngParser
{
    /// <summary>
    /// Error while reading the chunks of a PNG file;
    /// </summary>
    public class ParsingException : Exception
    {
        /// <summary>
        /// Error while reading the chunks of a PNG file;
        /// </summary>
        public ParsingException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Error while reading the chunks of a PNG file, caused by innerException;
        /// </summary>
        public ParsingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
