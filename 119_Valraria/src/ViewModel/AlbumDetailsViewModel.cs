namespace Valraria.ViewModel
{
    #region Using Directives

    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;

    using Valraria.Constants;
    using Valraria.InfraStructure;
    using Valraria.InfraStructure.Utilities;
    using Valraria.InfraStructure.ValrariaApi.Activities;
    using Valraria.Model.DataContracts;
    using Valraria.Model.DataContracts.Albums;
    using Valraria.Resources.Localization;

    #endregion

    /// <summary>
    /// View model used for the Album Details page
    /// </summary>
    public class AlbumDetailsViewModel : RequestBase
    {
        #region Constants and Fields

        /// <summary>
        /// The album title property name.
        /// </summary>
        private const string albumTitlePropertyName = "AlbumTitle";

        /// <summary>
        /// The video list property name.
        /// </summary>
        private const string videoListPropertyName = "VideoList";

        /// <summary>
        /// The videos collection
        /// </summary>
        private ObservableCollection<AlbumVideoDetails> videoList;

        /// <summary>
        /// The album's ID.
        /// </summary>
        private string albumId;

        /// <summary>
        /// The album's title.
        /// </summary>
        private string albumTitle;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the AlbumDetailsViewModel class.
        /// </summary>
        public AlbumDetailsViewModel()
        {
            // Every AlbumArgs sent through the default messenger reaches this instance, so
            // loadAlbum filters on the target view itself.
            Messenger.Default.Register<AlbumArgs>(this, this.loadAlbum);

            // The commands are created once here; views bind to the same command objects for the
            // lifetime of the view model.
            this.createCommands();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clears the view model's properties
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            // Dropping the list leaves VideoList null until the next AlbumGetVideos response, so
            // bindings must tolerate null.
            this.CleanLists();
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///  Gets or sets the album's title
        /// </summary>
        public string AlbumTitle
        {
            get
            {
                return this.albumTitle;
            }

            set
            {
                // Null or empty titles are ignored, so an album without a title keeps showing the
                // previous album's title.
                if (!string.IsNullOrEmpty(value) && value != this.albumTitle)
                {
                    this.albumTitle = value;
                    this.RaisePropertyChanged(albumTitlePropertyName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the album's video collection
        /// </summary>
        public ObservableCollection<AlbumVideoDetails> VideoList
        {
            get
            {
                return this.videoList;
            }

            set
            {
                // A null value is ignored, so this setter can never clear the list; CleanLists
                // does that through the field without raising a change.
                if (value != null && !value.Equals(this.videoList))
                {
                    if (this.videoList != null)
                    {
                        // The old collection is emptied before it is replaced, so anything still
                        // holding a reference to it sees an empty list rather than stale videos.
                        this.videoList.Clear();
                        this.videoList = null;
                    }

                    this.videoList = value;
                    this.RaisePropertyChanged(videoListPropertyName);
                }
            }
        }

        /// <summary>
        /// Gets the command to remove a video from an album
        /// </summary>
        public RelayCommand<AlbumVideoDetails> RemoveVideoFromAlbum { get; private set; }

        /// <summary>
        /// Gets the command to open the selected video
        /// </summary>
        public RelayCommand<AlbumVideoDetails> OpenSelectedVideo { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the commands used to take actions over a selected video
        /// </summary>
        private void createCommands()
        {
            // Command executed to remove a selected video from an album
            this.RemoveVideoFromAlbum = new RelayCommand<AlbumVideoDetails>(msg => this.removeVideo(msg));

            // Command executed to open the video selected and navigate to its detals page
            this.OpenSelectedVideo = new RelayCommand<AlbumVideoDetails>(msg => this.openVideo(msg));
        }

        /// <summary>
        /// Execute the logic associated to the remove video command (messenger)
        /// </summary>
        /// <param name="msg">Event's argument of the type AlbumVideoDetails</param>
        private object removeVideo(AlbumVideoDetails msg)
        {
            if (msg != null)
            {
                // The video id is formatted with the invariant culture so it matches the id
                // compared in HandleResponse, which uses the same formatting.
                this.removeVideoFromAlbum(this.albumId, msg.VideoId.ToString(CultureInfo.InvariantCulture));
            }

            return null;
        }

        /// <summary>
        /// Executes the logic associated to the open video command (messenger)
        /// </summary>
        /// <param name="msg">Event's argument of the type AlbumVideoDetails</param>
        private object openVideo(AlbumVideoDetails msg)
        {
            if (msg != null)
            {
                // The message is sent before changing view so the video details view model already
                // holds the selected id when its page appears.
                Messenger.Default.Send(
                    new VideoSelectedArgs(
                        msg.VideoId.ToString(CultureInfo.InvariantCulture),
                        ViewHandler.Views.VideoDetailsView,
                        null,
                        null,
                        false));

                ViewHandler.ChangeView(ViewHandler.Views.VideoDetailsView);
            }

            return null;
        }

        #endregion

        #region HttpRequest methods

        /// <summary>
        /// Processes the http web responses
        /// </summary>
        /// <param name="strResponse">The string response from the request</param>
        /// <param name="info">The request's information</param>
        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            // Any exception while parsing or applying a response is swallowed, so a malformed
            // reply leaves the list unchanged and shows no error.
            try
            {
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.RemoveVideoFromAlbum:
                        var objVideo = ValrariaJsonConverter.Deserialize<EmptyResponse>(strResponse);

                        if (objVideo.Status == "ok")
                        {
                            // MessageId carries the removed video's id, which removeVideoFromAlbum
                            // passes into RequestInfo; without it, or without a loaded list,
                            // nothing is removed locally.
                            if (!string.IsNullOrEmpty(info.MessageId) && this.videoList != null)
                            {
                                for (int i = 0; i < this.VideoList.Count; i++)
                                {
                                    // Only the first matching video is removed, and the loop stops
                                    // there so the index stays valid after RemoveAt.
                                    if (this.VideoList[i].VideoId.ToString(CultureInfo.InvariantCulture).Equals(info.MessageId))
                                    {
                                        this.VideoList.RemoveAt(i);
                                        // The collections view is notified only when a video was
                                        // actually found and removed here.
                                        Messenger.Default.Send(new CollectionArgs(ViewHandler.Views.CollectionsView, null, CollectionArgs.CollectionIds.Albums, true));
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            ErrorMessages.ShowNote(AppResources.ERROR_REMOVE_VIDEO_CAPTION, AppResources.ERROR_REMOVE_VIDEO);
                        }

                        break;

                    case RequestInfo.RequestType.AlbumGetVideos:
                        var albumVideos = ValrariaJsonConverter.Deserialize<AlbumVideos>(strResponse);

                        // An "ok" reply with no videos still sets an empty collection, so the page
                        // shows an empty album instead of staying null.
                        if (albumVideos.Status == "ok" && albumVideos.Videos.VideoList == null)
                        {
                            this.VideoList = new ObservableCollection<AlbumVideoDetails>();
                        }

                        if (albumVideos.Status == "ok" && albumVideos.Videos.VideoList != null)
                        {
                            foreach (var item in albumVideos.Videos.VideoList)
                            {
                                // Items without thumbnails keep no selected URL; the small
                                // landscape thumbnail is chosen for the rest.
                                if (item.Thumbnails.Thumbnail != null)
                                {
                                    item.SelectedThumbnailUrl = this.getThumbnailInList(
                                        ThumbnailSize.Small, item.Thumbnails.Thumbnail, ThumbnailOrientation.Landscape);
                                }
                            }

                            // The collection is built only after the thumbnails are chosen, so the
                            // view never shows items lacking their URL.
                            this.VideoList = new ObservableCollection<AlbumVideoDetails>(albumVideos.Videos.VideoList);
                        }

                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        /// <summary>
        /// Loads the Albums's Details information (title and Video List)
        /// </summary>
        /// <param name="e">Message sent</param>
        private void loadAlbum(AlbumArgs e)
        {
            // Messages meant for other views are ignored.
            if (e.TargetView == ViewHandler.Views.AlbumView)
            {
                // The same album is reloaded only when NeedUpdate is set, which avoids a second
                // request when the page is revisited.
                if (this.NeedUpdate || this.albumId != e.AlbumId)
                {
                    this.albumId = e.AlbumId;
                    this.AlbumTitle = e.AlbumTitle;
                    // The old list is cleared before the request so the previous album's videos
                    // are not shown while the new ones load.
                    this.CleanLists();
                    this.getAlbumVideos();
                }
            }
        }

        /// <summary>
        /// Gets the albums's video collection
        /// </summary>
        private void getAlbumVideos()
        {
            bool error;
            // Only the first page of 30 videos is requested; larger albums show only those.
            string request = AlbumMethods.GetVideos(out error, this.albumId, true, 1, 30);

            // If the URL cannot be built no request is sent, and the list stays null after the
            // earlier clear.
            if (!error && !string.IsNullOrEmpty(request))
            {
                this.SendRequest(new RequestInfo(RequestInfo.RequestType.AlbumGetVideos, request, "GET"));
            }
        }

        /// <summary>
        /// Removes a selected video from the album
        /// </summary>
        /// <param name="albumId">The album's id</param>
        /// <param name="videoId">The removed video's id</param>
        private void removeVideoFromAlbum(string albumId, string videoId)
        {
            bool error;
            string request = AlbumMethods.removeVideoFromAlbum(out error, albumId, videoId);

            if (!error && !string.IsNullOrEmpty(request))
            {
                this.SendRequest(new RequestInfo(RequestInfo.RequestType.RemoveVideoFromAlbum, request, "GET", videoId));
            }
        }

        /// <summary>
        /// Removes all the contents of the lists and deletes the lists
        /// </summary>
        private void CleanLists()
        {
            if (this.videoList != null)
            {
                this.videoList.Clear();
                this.videoList = null;
            }
        }
    }
}
