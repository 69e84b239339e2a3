/*
 * Declares the exception types that the metadata library raises. ImageMetadata throws
 * UnsupportedFileException when a JPEG's reported dimensions fall outside its limits.
 */
using System;

namespace Nokia.Metadata
{
    /// <summary>
    /// Exception thrown by metadata lib
    /// if given file is not supported.
    /// </summary>
    public class UnsupportedFileException : Exception
    {
        public UnsupportedFileException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Exception thrown by metadata when base properties not is filled
    /// </summary>
    public class NotInitializedException : Exception
    {
        public NotInitializedException(string message)
            : base(message)
        {
        }
    }
}
