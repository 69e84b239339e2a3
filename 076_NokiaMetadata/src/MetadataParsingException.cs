using System;

namespace Nokia.Metadata
{
    /// <summary>
    /// C# custom exception class to indicate errors in Metadata parsing.
    /// </summary>
    /// <code>
    /// using Nokia.Metadata;
    /// 
    /// throw new MetadataParsingException("Custom metadata exception.");
    /// </code>
    public class MetadataParsingException : Exception
    {
        /// <summary>
        /// Constructor for MetadataParsingException
        /// </summary>
        /// <param name="message">The message that describes the exception.</param>
        public MetadataParsingException(String message)
            : base(message)
        { }
        /// <summary>
        /// Constructor for MetadataParsingException
        /// </summary>
        /// <param name="message">The message that describes the exception.</param>
        /// <param name="innerException">The exception that caused this exception.</param>
        public MetadataParsingException(String message, Exception innerException)
            : base(message, innerException)
        { }
    }
    /// <summary>
    /// Exception handling for Metadata decoding
    /// </summary>
    public class InvaliDataException : Exception
    {
        /// <summary>
        /// Constructor for Metadata Decoding Exception
        /// </summary>
        public InvaliDataException() : base() { }
        /// <summary>
        /// Constructor for Metadata Decoding Exception
        /// </summary>
        public InvaliDataException(string message) : base(message) { }
        /// <summary>
        /// Constructor for Metadata Decoding Exception
        /// </summary>
        public InvaliDataException(string message, Exception inner) : base(message, inner) { }
    }
}
