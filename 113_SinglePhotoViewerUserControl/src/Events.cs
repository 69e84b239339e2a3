using System;

namespace SinglePhotoViewerUserControl
{
    /// <summary>
    /// Event is raised when the tile status changes, either the tile becomes visible or invisible
    /// </summary>
    public class TileStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Set only in the constructor, so each event carries one fixed status.
        /// </summary>
        public TileStatus TileStatus
        {
            get;
            private set;
        }

        public TileStatusChangedEventArgs(TileStatus tileStatus)
        {
            this.TileStatus = tileStatus;
        }
    }

    /// <summary>
    /// Event is raised when the Region of interest has been changed
    /// </summary>
    public class RegionOfInterestChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the reference that was passed in. It is not a copy, so later changes to that
        /// region show through here.
        /// </summary>
        public RegionOfInterest RegionOfInterest
        {
            get;
            private set;
        }

        public RegionOfInterestChangedEventArgs(RegionOfInterest roi)
        {
            this.RegionOfInterest = roi;
        }
    }
}
