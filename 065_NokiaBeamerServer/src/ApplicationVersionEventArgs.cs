using System;

namespace Nokia.Beamer.Server
{
    /// <summary>
    /// Arguments for application version status events.
    /// </summary>
    public class ApplicationVersionEventArgs : EventArgs
    {        
        /// <summary>
        /// Gets the status of the application version.
        /// </summary>
        public Status CurrentStatus { get; private set; }

        /// <summary>
        /// Creates an <see cref="ApplicationVersionEventArgs"/> object for the specified status.
        /// </summary>
        /// <param name="status">The application version status.</param>
        public ApplicationVersionEventArgs(Status status)
        {
            // The status is fixed at construction, so handlers all see the same value.
            CurrentStatus = status;
        }
    }
}
