using System;

namespace Nokia.Beamer.Server
{
    /// <summary>
    /// Arguments for more complex error events.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Gets a description of the error.
        /// </summary>
        public String Description { get; private set; }

        /// <summary>
        /// Gets the exception that caused the error.
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Creates an <see cref="ErrorEventArgs"/> object for the specified description and the exception that caused the error
        /// </summary>
        /// <param name="description">The error description.</param>
        /// <param name="e">The exception that caused the error.</param>
        public ErrorEventArgs(String description, Exception e)
        {
            // Either argument may be null; nothing here checks them.
            Description = description;
            Exception = e;
        }
    }
}
