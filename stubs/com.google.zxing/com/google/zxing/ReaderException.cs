// Stands in for the old com.google.zxing.ReaderException: an image that could not be decoded.
using System;

namespace com.google.zxing
{
    public class ReaderException : Exception
    {
        public ReaderException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
