namespace Valraria.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Valraria.Converters;
    using Valraria.InfraStructure.Utilities;
    using Valraria.InfraStructure.Utilities.Settings;
    using Valraria.InfraStructure.ValrariaApi.Activities;
    using Valraria.Model.DataContracts.MyVideos;

    /// <summary>
    /// Loads and holds the user's uploaded, liked and watch-later lists, and turns a list selection
    /// into navigation to the video details view.
    /// </summary>
    public class MyVideosViewModel : RequestBase
    {
        #region Private members
        /// <summary>
        /// Uploaded videos property name
        /// </summary>
        private const string videosPropertyName = "Videos";

        /// <summary>
        /// Liked videos property name
        /// </summary>
        private const string likesPropertyName = "Likes";

        /// <summary>
        /// Watch later property name
        /// </summary>
        private const string watchLaterPropertyName = "WatchLater";

        /// <summary>
        /// Holds the query for the Videos list object collection
        /// this way we can clear the list past data
        /// </summary>
        private ObservableCollection<UploadedVideoDetails> videos;

        /// <summary>
        /// Holds the query for the Likes list object collection
        /// this way we can clear the list past data
        /// </summary>
        private ObservableCollection<MyVideoLikesDetails> likes;

        /// <summary>
        /// Holds the query for the Watch Later list object collection
        /// this way we can clear the list past data
        /// </summary>
        private ObservableCollection<MyVideosWLVideoDetails> watchLater;

        #endregion

        /// <summary>
        /// Initializes a new instance of the MyVideosViewModel class
        /// </summary>
        public MyVideosViewModel()
        {
            // The view model listens for MyVideosArgs on the default messenger for its whole
            // lifetime; LoadData ignores messages aimed at other views.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<MyVideosArgs>(this, this.LoadData);
            this.createCommands();
        }

        #region Interface methods
        public override void Cleanup()
        {
            base.Cleanup();
            // Lists are cleared after the base cleanup so bound views drop their items before the
            // references are released.
            this.ClearLists();
        }

        /// <summary>
        /// Handle MyVideosView list clean-up 
        /// </summary>
        protected void ClearLists()
        {
            // Each list is emptied before it is set to null so any view still bound to the old
            // collection sees it become empty.
            if (this.videos != null)
            {
                this.videos.Clear();
                this.videos = null;
            }

            if (this.likes != null)
            {
                this.likes.Clear();
                this.likes = null;
            }

            if (this.watchLater != null)
            {
                this.watchLater.Clear();
                this.watchLater = null;
            }
        }

        public override void OnUserChanged(string message)
        {
            base.OnUserChanged(message);
            // Drops the previous user's lists and resets the update timestamp, so the next
            // LoadData fetches again even without RefreshNeeded.
            this.ClearLists();
            this.ResetLastUpdate();
        }

        #endregion

        /// <summary>
        /// Holds the command to trigger when a own video is selected and the user wants to see
        /// the detailed information of the video
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand<UploadedVideoDetails> OwnVideoPressed
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds the command to trigger when a liked video is selected and the user wants to see
        /// the detailed information of the video
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand<MyVideoLikesDetails> SelectedLikesVideo
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds the command to trigger when a watch later video is selected and the user wants to see
        /// the detailed information of the video
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand<MyVideosWLVideoDetails> SelectedWLVideo
        {
            get;
            private set;
        }

        /// <summary>
        /// Register the command that will be triggered
        /// </summary>
        private void createCommands()
        {
            this.OwnVideoPressed = new GalaSoft.MvvmLight.Command.RelayCommand<UploadedVideoDetails>((msg) => this.openUploadedVideo(msg));
            this.SelectedLikesVideo = new GalaSoft.MvvmLight.Command.RelayCommand<MyVideoLikesDetails>((msg) => this.openLikedVideo(msg));
            this.SelectedWLVideo = new GalaSoft.MvvmLight.Command.RelayCommand<MyVideosWLVideoDetails>((msg) => this.openWatchLaterVideo(msg));
        }

        /// <summary>
        /// Open selected uploaded video to details
        /// </summary>
        /// <param name="video">Video selected</param>
        /// <returns>Returns null</returns>
        private object openUploadedVideo(UploadedVideoDetails video)
        {
            if (video != null)
            {
                this.openVideoDetails(video.Id);
            }

            // The null return only gives the handler a result; RelayCommand ignores it.
            return null;
        }

        /// <summary>
        ///  Open selected liked video to details
        /// </summary>
        /// <param name="video">Video selected</param>
        /// <returns>Returns null</returns>
        private object openLikedVideo(MyVideoLikesDetails video)
        {
            if (video != null)
            {
                this.openVideoDetails(video.Id);
            }

            return null;
        }

        /// <summary>
        /// Open selected watch later video to details
        /// </summary>
        /// <param name="video">Video selected</param>
        /// <returns>Returns null</returns>
        private object openWatchLaterVideo(MyVideosWLVideoDetails video)
        {
            if (video != null)
            {
                // Watch-later items expose their id as VideoID, unlike Id on the other two list
                // types.
                this.openVideoDetails(video.VideoID);
            }

            return null;
        }

        private void openVideoDetails(string videoId)
        {
            // A null or empty id does nothing, so a selection without an id never navigates.
            if (string.IsNullOrEmpty(videoId))
            {
                return;
            }

            var selected = new VideoSelectedArgs(videoId, ViewHandler.Views.VideoDetailsView);

            // The arguments are sent before navigation so the details view model already holds the
            // id when the page opens.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<VideoSelectedArgs>(selected);

            ViewHandler.ChangeView(ViewHandler.Views.VideoDetailsView, null, NavigationStrategy.ForwardNormal);
        }

        private void LoadData(MyVideosArgs e)
        {
            if (e != null && e.TargetView == ViewHandler.Views.MyVideosView)
            {
                // Data is fetched only when the sender asks for a refresh or the base class
                // reports stale data; otherwise the cached lists are kept.
                if (e.RefreshNeeded || this.NeedUpdate)
                {
                    this.GetContent(e.Update);
                }
            }
        }

        private void GetContent(MyVideosArgs.MyVideosViewIds id)
        {
            if (id == MyVideosArgs.MyVideosViewIds.Likes)
            {
                this.getMyLikes();
            }
            else if (id == MyVideosArgs.MyVideosViewIds.MyVideos)
            {
                this.getMyVideos();
            }
            else if (id == MyVideosArgs.MyVideosViewIds.WatchLater)
            {
                this.getWatchLater();
            }
            else
            {
                // All, and any value not matched above, reload all three lists.
                this.getMyVideos();
                this.getMyLikes();
                this.getWatchLater();
            }
        }

        /// <summary>
        /// Gets or sets my uploaded video list
        /// </summary>
        public ObservableCollection<UploadedVideoDetails> Videos
        {
            get
            {
                return this.videos;
            }

            set
            {
                // Assigning null or the same collection is ignored. A new collection replaces the
                // old one, which is emptied first so bindings to it release their items.
                if (value != null && !value.Equals(this.videos))
                {
                    if (this.videos != null)
                    {
                        ObservableCollection<UploadedVideoDetails> temp = this.videos;
                        temp.Clear();
                    }

                    this.videos = value;
                    this.RaisePropertyChanged(MyVideosViewModel.videosPropertyName);
                }
            }
        }

        /// <summary>
        /// Gets or sets my liked video list
        /// </summary>
        public ObservableCollection<MyVideoLikesDetails> Likes
        {
            get
            {
                return this.likes;
            }

            set
            {
                if (value != null && !value.Equals(this.likes))
                {
                    if (this.likes != null)
                    {
                        ObservableCollection<MyVideoLikesDetails> temp = this.likes;
                        temp.Clear();
                    }

                    this.likes = value;
                    this.RaisePropertyChanged(MyVideosViewModel.likesPropertyName);
                }
            }
        }

        /// <summary>
        /// Gets or sets my watch later list
        /// </summary>
        public ObservableCollection<MyVideosWLVideoDetails> WatchLater
        {
            get
            {
                return this.watchLater;
            }

            set
            {
                if (value != null && !value.Equals(this.watchLater))
                {
                    if (this.watchLater != null)
                    {
                        ObservableCollection<MyVideosWLVideoDetails> temp = this.watchLater;
                        temp.Clear();
                    }

                    this.watchLater = value;
                    this.RaisePropertyChanged(MyVideosViewModel.watchLaterPropertyName);
                }
            }
        }

        /// <summary>
        /// Manages the differents types of json deserialization requests
        /// </summary>
        /// <param name="strResponse">json response</param>
        /// <param name="info">Type of request</param>
        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            try
            {
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.MyVideos:
                        {
                            var myVideos = ValrariaJsonConverter.Deserialize<UploadedVideos>(strResponse);
                            // An "ok" response with no video array still yields an empty list, so
                            // the view can show an empty state instead of the previous data.
                            if (myVideos.Status == "ok" && myVideos.Videos.Video == null)
                            {
                                this.Videos = new ObservableCollection<UploadedVideoDetails>();
                            }

                            if (myVideos.Status == "ok" && myVideos.Videos.Video != null)
                            {
                                foreach (UploadedVideoDetails vid in myVideos.Videos.Video)
                                {
                                    // Items without thumbnails keep SelectedThUrl unset.
                                    if(vid.VideoThumbnails.Thumbnails != null)
                                    {
                                        vid.SelectedThUrl = getThumbnailInList(ThumbnailSize.Medium, vid.VideoThumbnails.Thumbnails, ThumbnailOrientation.Landscape);
                                    }

                                    if (!String.IsNullOrEmpty(vid.UploadDate))
                                    {
                                        // DateGap is filled only when an upload date is present
                                        // and CalcDays returns a value.
                                        var temp = DatesDifference.CalcDays(vid.UploadDate);
                                        if (temp.HasValue)
                                        {
                                            vid.DateGap = DayConverter.Convert(temp.ToString());
                                        }
                                    }
                                }

                                // The collection is built after the loop so every item already has
                                // its thumbnail URL and date gap when the view binds to it.
                                this.Videos = new ObservableCollection<UploadedVideoDetails>(myVideos.Videos.Video);
                            }

                            break;
                        }

                    case RequestInfo.RequestType.MyLikes:
                        {
                            var likes = ValrariaJsonConverter.Deserialize<MyVideoLikes>(strResponse);
                            if (likes.Status == "ok" && likes.Videos.Video == null)
                            {
                                this.Likes = new ObservableCollection<MyVideoLikesDetails>();
                            }

                            if (likes.Status == "ok" && likes.Videos.Video != null)
                            {
                                foreach (MyVideoLikesDetails vid in likes.Videos.Video)
                                {
                                    if(vid.VideoThumbnails.Thumbnails != null)
                                    {
                                        vid.SelectedThUrl = getThumbnailInList(ThumbnailSize.Medium, vid.VideoThumbnails.Thumbnails, ThumbnailOrientation.Landscape);
                                    }
                                }

                                this.Likes = new ObservableCollection<MyVideoLikesDetails>(likes.Videos.Video);
                            }

                            break;
                        }

                    case RequestInfo.RequestType.GetWatchLater:
                        {
                            var wl = ValrariaJsonConverter.Deserialize<MyVideosWatchLater>(strResponse);
                            if (wl.Status == "ok" && wl.Videos.Video == null)
                            {
                                this.WatchLater = new ObservableCollection<MyVideosWLVideoDetails>();
                            }

                            if (wl.Status == "ok" && wl.Videos.Video != null)
                            {
                                foreach (MyVideosWLVideoDetails vid in wl.Videos.Video)
                                {
                                    if (vid.Thumbnail.WLThumbnails != null)
                                    {
                                        vid.SelectedThUrl = getThumbnailInList(ThumbnailSize.Medium, vid.Thumbnail.WLThumbnails, ThumbnailOrientation.Landscape);
                                    }
                                }

                                this.WatchLater = new ObservableCollection<MyVideosWLVideoDetails>(wl.Videos.Video);
                            }

                            break;
                        }

                    default:
                        {
                            break;
                        }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Calls the api to get my uploaded videos.
        /// </summary>
        private void getMyVideos()
        {
            bool hasError = false;
            // Requests page 1 with up to 30 items, so only the first 30 uploads are shown.
            var url = VideoMethods.GetUploadedVideosUrl(out hasError, UserSettings.Instance.OauthToken, true, null, 1, 30);
            if (!hasError && !string.IsNullOrEmpty(url))
            {
                this.SendRequest(new RequestInfo(RequestInfo.RequestType.MyVideos, url, "GET", null));
            }
        }

        /// <summary>
        /// Calls the api to get my Liked videos list.
        /// </summary>
        private void getMyLikes()
        {
            bool hasError = false;
            var url = VideoMethods.GetLikesUrl(out hasError, UserSettings.Instance.OauthToken, true, null, 1, 30);
            if (!hasError && !string.IsNullOrEmpty(url))
            {
                this.SendRequest(new RequestInfo(RequestInfo.RequestType.MyLikes, url, "GET", null));
            }
        }

        /// <summary>
        /// Calls the api to get WL list.
        /// </summary>
        private void getWatchLater()
        {
            // Watch later also loads page 1 with 30 items and has no error flag; an empty URL
            // skips the request.
            var url = AlbumMethods.GetWatchLaterVideos(true, 1, 30);
            if (!string.IsNullOrEmpty(url))
            {
                this.SendRequest(new RequestInfo(RequestInfo.RequestType.GetWatchLater, url, "GET", null));
            }
        }

        /// <summary>
        /// Check if the selected video from the discover
        /// tab is the user's own video. In case all the information
        /// is loaded in the Videos list this will be true. Otherwise
        /// will be false
        /// </summary>
        /// <param name="videoId">The selected video id</param>
        /// <returns>True if is own video</returns>
        public bool CheckIfOwnVideo(string videoId)
        {
            // Matches only against uploads already loaded, so this returns false before the list
            // arrives or when the video lies beyond the first page.
            if (this.videos != null && this.videos.Count > 0)
            {
                foreach (UploadedVideoDetails vid in this.videos)
                {
                    // Equals is called on the item's Id, so a loaded item with a null Id throws.
                    if(vid.Id.Equals(videoId))
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }
    }
}
