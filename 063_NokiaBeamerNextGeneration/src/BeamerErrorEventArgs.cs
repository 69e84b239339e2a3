using System;

namespace Nokia.Beamer.NextGeneration
{
    /// <summary>
    /// Provides event data for general app errors
    /// </summary>
    public class BeamerErrorEventArgs:EventArgs
    {
        /// <summary>
        /// String that gives more details on the error
        /// </summary>
        public String Description { get; private set; }

        /// <summary>
        /// The exception related to the error
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Both values are stored as given, including null; they are set only here, so handlers see
        /// the values fixed when the event was raised.
        /// </summary>
        public BeamerErrorEventArgs(string description, Exception e)
        {
            Description = description;
            Exception = e;
        }
    }
}
