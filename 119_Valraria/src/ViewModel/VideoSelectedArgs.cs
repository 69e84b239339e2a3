namespace Valraria.ViewModel
{
    using Valraria.InfraStructure.Utilities;

    /// <summary>
    /// Messenger argument
    /// Used with the GalaSoft.MvvmLight messenger
    /// </summary>
    public class VideoSelectedArgs
    {
        /// <summary>
        /// target view to navigate to
        /// </summary>
        private ViewHandler.Views targetView;

        /// <summary>
        /// Video string unique to every video in the valraria data base
        /// </summary>
        private string videoID = string.Empty;

        /// <summary>
        /// Video string that holds the license type of the video
        /// </summary>
        private string license = string.Empty;

        /// <summary>
        /// Video string that holds the Title of the video
        /// </summary>
        private string videoTitle = string.Empty;

        /// <summary>
        /// Initializes a new instance of the VideoSelectedArgs class
        /// </summary>
        /// <param name="id">Video ID</param>
        /// <param name="view">View to navigate to</param>
        /// <param name="videoLicense">Video license</param>
        /// <param name="videoTitle">Video title</param>
        /// <param name="needRefresh">Whether the target view must reload its data</param>
        public VideoSelectedArgs(string id, ViewHandler.Views view, string videoLicense = null, string videoTitle = null, bool needRefresh = false)
        {
            this.videoID = id;
            this.targetView = view;

            // A null or empty license or title leaves the field at string.Empty, so the getters
            // never return null.
            if (!string.IsNullOrEmpty(videoLicense))
            {
                this.license = videoLicense;
            }

            if (!string.IsNullOrEmpty(videoTitle))
            {
                this.videoTitle = videoTitle;
            }

            // Set last so a receiver that reloads on this flag sees the id and view already in
            // place.
            this.RefreshNeeded = needRefresh;
        }

        /// <summary>
        /// Gets the view to navigate to
        /// </summary>
        public ViewHandler.Views TargetView
        {
            get
            {
                return this.targetView;
            }
        }

        /// <summary>
        /// Gets or sets the video title string
        /// if wants to update the title and not navigate
        /// to a new page
        /// </summary>
        public string ReadVideoTitle
        {
            get
            {
                return this.videoTitle;
            }
            // Null or empty values are ignored, so the title can be updated in place but never
            // cleared through this setter.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    this.videoTitle = value;
                }
            }
        }

        public string ReadVideoId
        {
            get
            {
                return this.videoID;
            }
            // Like the title, an empty id is ignored and the previous id is kept.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    this.videoID = value;
                }
            }
        }

        /// <summary>
        /// Gets the video attribute license information [by, by-nc, by-nc-nd, by-nc-sa, by-nd, by-sa, cc0]
        /// https://developer.valraria.com/apis/advanced
        /// </summary>
        public string License
        {
            get
            {
                return this.license;
            }
        }

        /// <summary>
        /// Receivers can use this to force a reload even when their own cached data is still
        /// current.
        /// </summary>
        public bool RefreshNeeded
        {
            get;
            set;
        }
    }
}
