/*
 * Drives the video player screen. It waits for a VideoSelectedArgs message aimed at the player,
 * then asks the API for the video's details and thumbnails through the RequestBase request
 * pipeline. HandleResponse routes each reply by request type: a usable details reply triggers the
 * source-file request and, when logged in, the watch-later lookup. The source reply picks an HD or
 * SD file and probes it with a non-redirecting HTTP request, whose redirect target becomes Address
 * while the video is written to the media history. The like and watch-later commands send toggle
 * requests, and their "ok" replies update button text and icons and broadcast refresh messages to
 * other views.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Devices;
using Microsoft.Practices.ServiceLocation;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Extensions.Task;
using velneNex.Umbrella.Views.Extensions;
using Valraria.Constants;
using Valraria.Converters;
using Valraria.InfraStructure;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Enum;
using Valraria.InfraStructure.Utilities.Settings;
using Valraria.InfraStructure.ValrariaApi.Activities;
using Valraria.Model.DataContracts;
using Valraria.Resources.Localization;
using velneNex.Umbrella.Phone.Utilities.Tasks.Tile.Service;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Valraria.ViewModel;

namespace Valraria.ViewModel
{
    public class VideoPlayerViewModel : RequestBase
    {
        /// <summary>
        /// Property names passed to RaisePropertyChanged; each must match its property's name for
        /// change notification to reach listeners.
        /// </summary>
        private const string likePropertyName = "Like";
        private const string laterPropertyName = "Later";
        private const string addressPropertyName = "Address";
        private const string likeIconPathPropertyName = "LikeIconPath";
        private const string laterIconPathPropertyName = "LaterIconPath";
        /// <summary>
        /// Image paths for the up and down button states; the down images mark an active like or
        /// watch-later entry.
        /// </summary>
        private const string likeBtnUp = "/Resources/Images/btn_like_up_105x80.png";
        private const string likeBtnDown = "/Resources/Images/btn_like_dwn_105x80.png";
        private const string laterBtnUp = "/Resources/Images/btn_later_up_105x80.png";
        private const string laterBtnDown = "/Resources/Images/btn_later_dwn_105x80.png";

        private Valraria.InfraStructure.Utilities.Enum.VideoQuality videoQuality;
        /// <summary>
        /// liked and onWatchLater mirror the server state and decide which request the like and
        /// watch-later commands send.
        /// </summary>
        private bool liked = false;
        private bool onWatchLater = false;
        private String title;
        private ThumbnailItem thumbnail;
        private Uri videoUrl;
        private string likeIconPath = likeBtnUp;
        private string laterIconPath = laterBtnUp;
        private string laterText = AppResources.VIDEOPLAYER_WATCHLATER_STRING;
        private string likedText = AppResources.VIDEOPLAYER_LIKE_STRING;
        private string locationUrl = "";
        private string videoID = "";
        private Uri address;
        private bool ownVideo;
        /// <summary>
        /// Kept across repeated selections of the same video, so playback can resume.
        /// </summary>
        private TimeSpan videoPosition = TimeSpan.Zero;
        /// <summary>
        /// Holds the current media-history image subscription; assigning a new one disposes the
        /// previous one, so only the latest video's album art is rendered.
        /// </summary>
        private System.Reactive.Disposables.SerialDisposable mediaHubSubscription = new System.Reactive.Disposables.SerialDisposable();

        /// <summary>
        /// Default confstruct
        /// </summary>
        public VideoPlayerViewModel()
        {
            this.RegisterCommands();
            // OnVideoSelected filters out messages that are meant for other views.
            Messenger.Default.Register<VideoSelectedArgs>(this, OnVideoSelected);
            
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Stops any pending thumbnail and logo loads, so no history entry is written after
            // cleanup.
            if (mediaHubSubscription.Disposable != null)
            {
                mediaHubSubscription.Disposable.Dispose();
            }
        }

        private void OnVideoSelected(VideoSelectedArgs e)
        {
            // Acts only on messages for the player view that carry a video id.
            if (e != null && e.TargetView == InfraStructure.Utilities.ViewHandler.Views.VideoPlayerView && !String.IsNullOrEmpty(e.ReadVideoId))
            {
                // Cleared first, so listeners see null until the new redirect target arrives.
                this.Address = null;
                // The saved position is kept only when the same video is selected again, which
                // lets playback resume where it stopped.
                if (videoID != e.ReadVideoId)
                {
                    this.VideoPosition = TimeSpan.Zero;
                }
                this.videoID = e.ReadVideoId;
                // The id must be stored before these requests, since both build their URLs from
                // videoID.
                this.getVideoDetails();
                this.getVideoThumbnails();
                // RefreshNeeded is used as the own-video flag, which hides the like and
                // watch-later buttons through ShowButtons.
                ownVideo = e.RefreshNeeded;
                if (UserSettings.Instance.IsLoggedIn)
                {
                    // Set through the properties so the icons raise change notification.
                    LikeIconPath = likeBtnUp;
                    LaterIconPath = laterBtnUp;
                }
            }
        }

        /// <summary>
        /// Restores the state.
        /// </summary>
        public override void Revived()
        {
            base.Revived();
        }

        public override void Activated()
        {
            base.Activated();
            // When a target is already known, the notification is raised again on the UI thread so
            // listeners get the address again. Otherwise details and thumbnails are requested
            // again, which leads back to resolving Address.
            if (this.Address != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() => this.RaisePropertyChanged(addressPropertyName));
            }
            else
            {
                getVideoDetails();
                getVideoThumbnails();
            }
        }
        
        public bool IsLoggedIn
        {
            get { return UserSettings.Instance.IsLoggedIn; }
            private set {}
        }

        public bool ShowButtons
        {
            get
            {
                // Buttons are hidden for the user's own video and for anonymous users.
                if (ownVideo || !UserSettings.Instance.IsLoggedIn)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Resolved from the service locator on every read; used to raise Address changes and to
        /// build media-history images on the scheduler's thread.
        /// </summary>
        [SuppressMessage("velnenex.Usage", "NV0012:DoNotUseServiceLocatorCurrent", MessageId = "Microsoft.Practices.ServiceLocation.ServiceLocator.get_Current", Justification = "Legacy code")]
        public IScheduler Dispatcher { get { return ServiceLocator.Current.GetInstance<ISchedulers>().Dispatcher; } }

        /// <summary>
        /// Sets address
        /// </summary>
        public Uri Address
        {
            get
            {
                return this.address;
            }
            set
            {
                this.address = value;
                // Address is set from the web response callback, so the notification is scheduled
                // through Dispatcher instead of being raised on the calling thread. With no
                // scheduler the value is stored without notifying.
                if (Dispatcher != null)
                {
                    Dispatcher.Schedule(() => this.RaisePropertyChanged(addressPropertyName));
                }
            }
        }

        public RelayCommand LikeButtonClicked { get; private set; }

        public RelayCommand ShareButtonClicked { get; private set; }

        public RelayCommand WatchLaterButtonClicked { get; private set; }

        public TimeSpan VideoPosition
        {
            get
            {
                return videoPosition;
            }
            set
            {
                videoPosition = value;
                // Both names are raised because VideoPositionText is derived from this value.
                RaisePropertyChanged("VideoPosition");
                RaisePropertyChanged("VideoPositionText");
            }
        }

        public string VideoPositionText
        {
            get
            {
                // Hours appear only from one hour up: 3725 seconds gives 1:02:05, while 75 seconds
                // gives 1:15.
                if (VideoPosition.TotalHours >= 1)
                {
                    return videoPosition.ToString("h\\:mm\\:ss", CultureInfo.InvariantCulture);
                }
                else
                {
                    return videoPosition.ToString("m\\:ss", CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Sets text for watch later button
        /// </summary>
        public String Later
        {
            get
            {
                return this.laterText;
            }

            set
            {
                // Null, empty or unchanged text is ignored, so notification fires only on a real
                // change; Like and both icon paths use the same guard.
                if (!String.IsNullOrEmpty(value) && value != this.laterText)
                {
                    this.laterText = value;
                    this.RaisePropertyChanged(laterPropertyName);
                }
            }
        }

        /// <summary>
        /// Sets text for like button
        /// </summary>
        public String Like
        {
            get
            {
                return this.likedText;
            }

            set
            {
                if (!String.IsNullOrEmpty(value) && value != this.likedText)
                {
                    this.likedText = value;
                    this.RaisePropertyChanged(likePropertyName);
                }
            }
        }

        /// <summary>
        /// Sets icon path for like button
        /// </summary>
        public String LikeIconPath
        {
            get
            {
                return this.likeIconPath;
            }

            set
            {
                if (!String.IsNullOrEmpty(value) && value != this.likeIconPath)
                {
                    this.likeIconPath = value;
                    this.RaisePropertyChanged(likeIconPathPropertyName);
                }
            }
        }

        public String LaterIconPath
        {
            get
            {
                return this.laterIconPath;
            }

            set
            {
                if (!String.IsNullOrEmpty(value) && value != this.laterIconPath)
                {
                    this.laterIconPath = value;
                    this.RaisePropertyChanged(laterIconPathPropertyName);
                }
            }
        }

        public VideoQuality VideoQuality
        {
            get
            {
                return this.videoQuality;
            }

            set
            {
                // Raised on every set, even when the value is unchanged.
                this.videoQuality = value;
                this.RaisePropertyChanged("VideoQuality");
            }
        }

        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            // Any exception from a handler, such as a deserialization failure or a missing member
            // in the reply, is logged with the raw response and not rethrown.
            try
            {
                // Dispatches on the request type set when the request was sent; types not listed
                // are ignored.
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.AddToWatchLater:
                        this.HandleIxnotiaToWatchLaterResponse(strResponse);
                        break;

                    case RequestInfo.RequestType.GetWatchLater:
                        if (this.HandleGetWatchLaterResponse(strResponse)) { }
                        break;

                    case RequestInfo.RequestType.Thumbnail:
                        if (this.HandleVideoThumbnailResponse(strResponse)) { }
                        break;

                    case RequestInfo.RequestType.VideoSourceUrl:
                        if (this.HandleVideoSourceUrlResponse(strResponse)) { }
                        break;

                    case RequestInfo.RequestType.VideoInfo:
                        if (this.HandleVideoInfoResponse(strResponse)) { }
                        break;

                    case RequestInfo.RequestType.LikedVideo:
                        this.HandleLikedVideoResponse(strResponse);
                        break;

                    case RequestInfo.RequestType.RemoveFromWatchLater:
                        this.HandleRemoveFromWatchLaterResponse(strResponse);
                        break;
                }
            }            
            catch (Exception err)
            {
                Logging.Instance.PrintToAppErrorLog(
                     string.Format(
                     CultureInfo.InvariantCulture,
                     "VideoPlayerViewModel::HandleResponse strResponse: {0} Message: {1}",
                     strResponse,
                     err.Message));
            }
        }

        private bool HandleVideoThumbnailResponse(String strResponse)
        {
            Videos resp = ValrariaJsonConverter.Deserialize<Videos>(strResponse);
            // Keeps the first thumbnail, or null for an empty list. It is only read when the
            // media-history entry is written, and that entry is skipped while it is null.
            this.thumbnail = resp.Thumbnails.FirstOrDefault();
		    return true;
        }

        private void HandleRemoveFromWatchLaterResponse(String strResponse)
        {
            EmptyResponse resp = ValrariaJsonConverter.Deserialize<EmptyResponse>(strResponse);

            // On "ok" the video goes back to not being on watch later, and three messages ask the
            // my-videos watch-later list, the main view and the details view to refresh. Any other
            // status leaves everything as it was.
            if (resp.Status == "ok")
            {
                this.onWatchLater = false;
                this.Later = AppResources.VIDEOPLAYER_WATCHLATER_STRING;
                this.LaterIconPath = laterBtnUp;
                Messenger.Default.Send(new MyVideosArgs(InfraStructure.Utilities.ViewHandler.Views.MyVideosView, MyVideosArgs.MyVideosViewIds.WatchLater, true));
                Messenger.Default.Send(new MainViewArgs(InfraStructure.Utilities.ViewHandler.Views.MainView, MainViewArgs.MainViewUpdateIds.WatchLater));
                //update videoDetailsView
                Messenger.Default.Send(new VideoSelectedArgs(null, InfraStructure.Utilities.ViewHandler.Views.VideoDetailsView, null, null, true));
            }
        }

        private void HandleIxnotiaToWatchLaterResponse(String strResponse)
        {
            EmptyResponse resp = ValrariaJsonConverter.Deserialize<EmptyResponse>(strResponse);

            if (resp.Status == "ok")
            {
                // Mirrors the removal handler: it marks the video as saved and shows the remove
                // text and the pressed icon.
                this.onWatchLater = true;
                this.Later = AppResources.VIDEOPLAYER_REMOVELATER_STRING;
                this.LaterIconPath = laterBtnDown;
                Messenger.Default.Send(new MyVideosArgs(InfraStructure.Utilities.ViewHandler.Views.MyVideosView, MyVideosArgs.MyVideosViewIds.WatchLater,true));
                Messenger.Default.Send(new MainViewArgs(InfraStructure.Utilities.ViewHandler.Views.MainView, MainViewArgs.MainViewUpdateIds.WatchLater));
                //update videoDetailsView
                Messenger.Default.Send(new VideoSelectedArgs(null, InfraStructure.Utilities.ViewHandler.Views.VideoDetailsView, null, null, true));
            }
        }

        private void HandleLikedVideoResponse(String strResponse)
        {
            EmptyResponse resp = ValrariaJsonConverter.Deserialize<EmptyResponse>(strResponse);

            if (resp.Status == "ok")
            {
                // The new state comes from flipping the local flag, not from the reply, so it
                // matches only because likeVideo requested the opposite of liked. Example: liked
                // is false, the request is sent with true, "ok" arrives, and liked becomes true
                // with the unlike text.
                if(this.liked == false)
                {
                    this.liked = true;
                    this.Like = AppResources.VIDEOPLAYER_UNLIKE_STRING;
                    this.LikeIconPath = likeBtnDown;
                }
                else
                {
                    this.liked = false;
                    this.Like = AppResources.VIDEOPLAYER_LIKE_STRING;
                    this.LikeIconPath = likeBtnUp;
                }
                Messenger.Default.Send(new MyVideosArgs(InfraStructure.Utilities.ViewHandler.Views.MyVideosView, MyVideosArgs.MyVideosViewIds.Likes,true));
                //update videoDetailsView
                Messenger.Default.Send(new VideoSelectedArgs(null, InfraStructure.Utilities.ViewHandler.Views.VideoDetailsView, null, null, true));
                Messenger.Default.Send(new MainViewArgs(InfraStructure.Utilities.ViewHandler.Views.MainView, MainViewArgs.MainViewUpdateIds.Like));
            }
        }

        private bool HandleGetWatchLaterResponse(String strResponse)
        {
            WatchLaterStatus wlVideos = ValrariaJsonConverter.Deserialize<WatchLaterStatus>(strResponse);

            // Only the returned list is checked. On a match the video is marked saved and the scan
            // stops; each non-matching entry before a match sets the off state, so with no match
            // the add text shows. An empty or missing list changes nothing.
            if (wlVideos.Status == "ok" && wlVideos.Videos.Video != null)
            {
                for (int i = 0; i < wlVideos.Videos.Video.Count; i++)
                {
                    if (string.Equals(wlVideos.Videos.Video[i].VideoID, this.videoID))//videoId
                    {
                        this.onWatchLater = true;
                        this.Later = AppResources.VIDEOPLAYER_REMOVELATER_STRING;
                        this.LaterIconPath = laterBtnDown;
                        return true;
                    }
                    else
                    {
                        this.onWatchLater = false;
                        this.Later = AppResources.VIDEOPLAYER_WATCHLATER_STRING;
                        this.LaterIconPath = laterBtnUp;
                    }
                }
            }
            return false;
        }

        private bool HandleVideoInfoResponse(String strResponse)
        {
            VideosDetail data = ValrariaJsonConverter.Deserialize<VideosDetail>(strResponse);

            if (data.Status == "ok" && data.Videos != null)
            {
                // Only the first returned video is used; a positive IsTransCoding value sends the
                // user back with a conversion error and skips the source request.
                if (data.Videos[0].IsTransCoding > 0)//Video is not convvered yet
                {
                    ViewHandler.GoBack();
                    ErrorMessages.ShowNote(AppResources.VIDEOPLAYER_CAPTION, AppResources.VIDEOPLAYER_CONVERT_ERROR);
                    return true;
                }

                // Starts the chain that ends with Address being set.
                this.getVideoSources();

                if (UserSettings.Instance.IsLoggedIn)
                {
                    // Watch-later status belongs to the user, so it is only requested when logged
                    // in.
                    this.checkWatchLaterStatus();
                }

                this.title = data.Videos[0].Title;
                // Kept for sharing; the first URL item must be absolute or the Uri constructor
                // throws, and HandleResponse then logs it.
                this.videoUrl = new Uri(data.Videos[0].Urls.UrlItems[0].Content, UriKind.Absolute);

                // "1" means liked; any other value, including null, shows the like text.
                if(String.Equals(data.Videos[0].IsLike, "1"))//liked
                {
                    this.liked = true;
                    this.Like = AppResources.VIDEOPLAYER_UNLIKE_STRING;
                    this.LikeIconPath = likeBtnDown;
                }
                else
                {
                    this.liked = false;
                    this.Like = AppResources.VIDEOPLAYER_LIKE_STRING;
                    this.LikeIconPath = likeBtnUp;
                }                
            }
            return false;
        }

        private bool HandleVideoSourceUrlResponse(String strResponse)
        {
            Valraria.Model.DataContracts.VideoSources data = ValrariaJsonConverter.Deserialize<Valraria.Model.DataContracts.VideoSources>(strResponse);
            String sdUrl = "";
            String hdUrl = "";

            // Needs an "ok" status and a file list on the first video; otherwise, or when no
            // usable file is found, control falls to the go-back error below.
            if (data.Status == "ok" && data.Video.Count > 0 && data.Video[0].File != null)
            {
                foreach (Valraria.Model.DataContracts.File file in data.Video[0].File)
                {
                    // A later file of the same profile overwrites an earlier one, and HD files
                    // taller than 720 pixels are skipped. Example: an SD file plus a 1080-high HD
                    // file leaves only sdUrl set, so SD is played.
                    switch (file.Profile)
                    {
                        case "sd":
                            sdUrl = file.Url;
                            break;

                        case "hd":
                            if (file.Height <= 720)
                            {
                                hdUrl = file.Url;
                            }
                            break;
                    }
                }

                // HD wins when both URLs exist.
                if (!String.IsNullOrEmpty(hdUrl))
                {
                    this.getUrlFromRequest(hdUrl);
                    this.VideoQuality = VideoQuality.Hd;
                    return true;
                }
                else if (!String.IsNullOrEmpty(sdUrl))
                {
                    this.getUrlFromRequest(sdUrl);
                    this.VideoQuality = VideoQuality.Sd;
                    return true;
                }
            }

            ViewHandler.GoBack();
            ErrorMessages.ShowNote(AppResources.VIDEOPLAYER_CAPTION, AppResources.VIDEOPLAYER_ERROR_MSG);
            return false;
        }

        /// <summary>
        /// Registers commands
        /// </summary>
        protected void RegisterCommands()
        {
            this.LikeButtonClicked = new RelayCommand(this.likeVideo);
            this.ShareButtonClicked = new RelayCommand(this.shareVideo);
            this.WatchLaterButtonClicked = new RelayCommand(this.watchLaterVideo);
        }

        private void checkWatchLaterStatus()
        {
            // Uses the fixed arguments shown; HandleGetWatchLaterResponse compares the current
            // videoID against whatever list comes back.
            String requestUrl = AlbumMethods.GetWatchLaterVideos(false, 1, 30);
            if (!String.IsNullOrEmpty(requestUrl))
            {
                RequestInfo info = new RequestInfo(RequestInfo.RequestType.GetWatchLater, requestUrl, "GET");
                this.SendRequest(info);
            }
        }

        private void getVideoDetails()
        {
            Boolean connected = false;
            String requestUrl = VideoMethods.GetVideoInfoUrl(out connected, this.videoID);
            // The request is sent only when the out flag comes back false; the thumbnail and
            // source requests below follow the same pattern.
            if (!connected)
            {
                RequestInfo info = new RequestInfo(RequestInfo.RequestType.VideoInfo, requestUrl, "GET");
                this.SendRequest(info);
            }
        }

        private void getVideoThumbnails()
        {
            Boolean connected = false;
            String requestUrl = VideoMethods.GetVideoThumbnailUrls(out connected, this.videoID);
            if (!connected)
            {
                RequestInfo info = new RequestInfo(RequestInfo.RequestType.Thumbnail, requestUrl, "GET");
                this.SendRequest(info);
            }
        }

        private void getVideoSources()
        {
            Boolean connected = false;
            String requestUrl = VideoMethods.GetSourceFileUrls(out connected, this.videoID);

            if (!connected)
            {
                RequestInfo info = new RequestInfo(RequestInfo.RequestType.VideoSourceUrl, requestUrl, "GET");
                this.SendRequest(info);
            }
        }

        private void getUrlFromRequest(String url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(url, UriKind.Absolute));
                // Automatic redirects are off, so the response is the redirect itself and
                // responseCallback can read its Location header, which becomes Address.
                request.AllowAutoRedirect = false;

                // Any exception while creating or starting the request is discarded, which leaves
                // Address unset and shows no error.
                request.BeginGetResponse(new AsyncCallback(responseCallback), request);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs when the probe request completes, off the UI thread, so UI work below is marshalled
        /// through a dispatcher.
        /// </summary>
        void responseCallback(IAsyncResult result)
        {
            HttpWebResponse response = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)(result.AsyncState);
                response = (request.EndGetResponse(result) as HttpWebResponse);

                if (response != null)
                {
                    WebHeaderCollection headers = response.Headers;

                    // Stored on the instance as well as being used below.
                    this.locationUrl = response.Headers["Location"];

                    if (!String.IsNullOrEmpty(locationUrl))
                    {
                        bool isRedirect;

                        // Only 301, 302, 303 and 307 count as redirects; 304, 306 and any other
                        // code that carries a Location header do not.
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.Moved:          // 301
                            case HttpStatusCode.Redirect:       // 302
                            case HttpStatusCode.RedirectMethod: // 303
                            case HttpStatusCode.RedirectKeepVerb: // 307
                                isRedirect = true;
                                break;

                            case HttpStatusCode.NotModified:    // 304
                            case HttpStatusCode.Unused:         // 306
                            default:
                                isRedirect = false;
                                break;
                        }

                        // Written whenever a Location header is present, before the redirect
                        // check, so it also happens for non-redirect codes. It uses the title and
                        // thumbnail from the earlier details and thumbnail replies.
                        AddCurrentVideoToMediaHubHistory(this.videoID, this.title, this.thumbnail);   

                        if (isRedirect)
                        {
                            // Assigning here from the callback thread works because the setter
                            // schedules its own notification.
                            this.Address = new Uri(locationUrl, UriKind.Absolute);
                            return;
                        }
                    }
                }

                // Reached when there is no response, no Location header or a non-redirect code.
                // Navigation back is queued on the UI thread, and the error note is queued from
                // inside it so it runs after the navigation.
                Deployment.Current.Dispatcher.BeginInvoke(
                    () =>
                        {
                            ViewHandler.GoBack();
                            Deployment.Current.Dispatcher.BeginInvoke(
                                () => ErrorMessages.ShowNote(AppResources.VIDEOPLAYER_CAPTION, AppResources.VIDEOPLAYER_ERROR_MSG));
                        });
            }
            catch (Exception err)
            {
                // Exceptions, including any thrown by EndGetResponse, are only logged; no
                // navigation or error note follows in that case.
                Logging.Instance.PrintToAppErrorLog(
                     string.Format(
                     CultureInfo.InvariantCulture,
                     "VideoPlayerViewModel::responseCallback strResponse Message: {0}",
                     err.Message));
            }
            finally
            {
                if (response != null)
                {
                    response.Dispose();
                    response.Close();
                }
            }
        }

        private void AddCurrentVideoToMediaHubHistory(String videoId, String videoTitle, Valraria.Model.DataContracts.ThumbnailItem thumbnail)
        {
            // Images are UI elements, so they are created and loaded on the Dispatcher scheduler
            // instead of the callback thread.
            Dispatcher.Schedule(() =>
            {
                var mainImage = new Image { Stretch = Stretch.Uniform };
                var logoImage = new Image
                {
                    Stretch = Stretch.Uniform,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Height = 40,
                    Width = 40
                };

                // Waits for both the thumbnail and the app icon to load before rendering the album
                // art; without a thumbnail no history entry is written.
                if (thumbnail == null)
                {
                    return;
                }
                // Zip emits once both the thumbnail and the app icon have loaded; assigning to the
                // SerialDisposable cancels any earlier pair that is still loading.
                mediaHubSubscription.Disposable = mainImage.ObserveImageLoaded(new Uri(thumbnail.Content, UriKind.Absolute), BitmapCreateOptions.None)
                    .Zip(logoImage.ObserveImageLoaded(new Uri(@"/Resources/Images/ApplicationIcon.png", UriKind.Relative), BitmapCreateOptions.None))
                    .Subscribe(_ =>
                    {
                        // The 40-by-40 logo sits over the bottom-left corner of the uniformly
                        // stretched thumbnail before the grid is rendered into album art.
                        var root = new Grid();
                        root.Children.Add(mainImage);
                        root.Children.Add(logoImage);

                        using (var stream = new MemoryStream())
                        {
                            OffscreenRenderer.GenerateAlbumArt(root, stream);
                            var item = new MediaHistoryItem { ImageStream = stream, Title = videoTitle };
                            // The player context carries the video id with the entry, and the item
                            // is written inside the using block, before the stream is disposed.
                            item.PlayerContext.Add("video_id", videoId);
                            item.PlayerContext.Add("IsFromMusicVideoHub", "true");
                            MediaHistory.Instance.WriteRecentPlay(item);
                        }
                    }, err =>
                    {
                        // A failed image load is logged and no entry is written.
                        Logging.Instance.PrintToAppErrorLog(
                     string.Format(
                     CultureInfo.InvariantCulture,
                     "VideoPlayerViewModel::AddCurrentVideoToMediaHubHistory failed Message: {0}",
                     err.Message));
                    });
            });
        }

        private void likeVideo()
        {
            Boolean connected = false;
            // Requests the opposite of the current state. liked changes only after an "ok" reply,
            // so every tap made before a reply sends the same value.
            String requestUrl = VideoMethods.SetLikeForVideo(out connected, this.videoID, !this.liked);

            if (!connected && !String.IsNullOrEmpty(requestUrl))
            {
                RequestInfo info = new RequestInfo(RequestInfo.RequestType.LikedVideo, requestUrl, "GET");
                this.SendRequest(info);
            }
        }

        private void shareVideo()
        {
            try
            {
                // A null videoUrl, before details have arrived, throws here, and the catch makes
                // the command do nothing. Otherwise navigation happens first, then the message
                // carries the URL and title to ShareView.
                if (!String.IsNullOrEmpty(videoUrl.ToString()) && !String.IsNullOrEmpty(this.title))
                {
                    ViewHandler.ChangeView(ViewHandler.Views.ShareView, null, NavigationStrategy.ForwardNormal);
                    Messenger.Default.Send(new VideoSelectedArgs(this.videoUrl.ToString(), ViewHandler.Views.ShareView, null, this.title));
                }
            }
            catch (Exception)
            { }
        }

        private void watchLaterVideo()
        {
            // Does nothing without a video id. Otherwise it removes the video when onWatchLater is
            // set and adds it when not, and the state changes only when the matching reply is
            // "ok".
            if (!String.IsNullOrEmpty(this.videoID))
            {
                Boolean connected = false;
                if (this.onWatchLater)
                {
                    String requestUrl = AlbumMethods.RemoveVideoFromWatchLater(out connected, this.videoID);
                    if (!connected && !String.IsNullOrEmpty(requestUrl))
                    {
                        RequestInfo info = new RequestInfo(RequestInfo.RequestType.RemoveFromWatchLater, requestUrl, "GET");
                        this.SendRequest(info);
                    }
                }
                else
                {
                    String requestUrl = AlbumMethods.AddToWatchLater(out connected, this.videoID);
                    if (!connected && !String.IsNullOrEmpty(requestUrl))
                    {
                        RequestInfo info = new RequestInfo(RequestInfo.RequestType.AddToWatchLater, requestUrl, "GET");
                        this.SendRequest(info);
                    }
                }
            }
        }
    }
}
