using System;
namespace Nokia.Beamer.NextGeneration.ViewModels
{
    /// <summary>
    /// A class encapsulating event arguments.
    /// </summary>
    public class ShakeTestEventArgs : EventArgs
    {
        /// <summary>
        /// Count of completed shake demonstrations since the test was last started or stopped.
        /// </summary>
        public int ShakeTestNumber { get; private set; }

        public ShakeTestEventArgs(int testNbr)
        {
            this.ShakeTestNumber = testNbr;
        }
    }
}
