/*
 * Backs the video details screen: it reacts to VideoSelectedArgs messages aimed at that view,
 * builds URLs from the current videoID and sends GET requests for the video's details, its
 * comments and the user's watch-later list. Responses come back through HandleResponse, which
 * dispatches on the request type and turns each reply into bindable properties: formatted counts,
 * thumbnails, like and later labels with their icons, and a threaded comment list. User commands
 * either send further requests, whose replies toggle the liked and onWatchLater state, or send a
 * message and then switch view. videoID is the shared key for every request, so it must be set
 * before any fetch.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Valraria.Business.Contracts;
using Valraria.Constants;
using Valraria.Converters;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Settings;
using static Valraria.InfraStructure.Utilities.ViewHandler;
using Valraria.InfraStructure.ValrariaApi.Activities;
using Valraria.Model.DataContracts;
using Valraria.Model.DataContracts.Collection.Album;
using Valraria.Model.DataContracts.Comments;
using Valraria.Resources.Localization;
using Windows.Networking.Proximity;
using velneNex.Umbrella;

namespace Valraria.ViewModel
{
    public class VideoDetailsViewModel : RequestBase
    {
        /// <summary>
        /// Names passed to RaisePropertyChanged; each must match the public property it reports, so
        /// videoThumbnailUrlPropertyName holds "VideoThumbnail" (the property) rather than the
        /// field name, or bound views would not refresh.
        /// </summary>
        private const string videoDetailsPropertyName = "VideoDetails";
        private const string videoThumbnailUrlPropertyName = "VideoThumbnail";
        private const string ownerThumbnailUrlPropertyName = "OwnerThumbnail";
        private const string videoCommentsPropertyName = "CommentList";
        private const string likeIconPathPropertyName = "LikeIconPath";
        private const string laterIconPathPropertyName = "LaterIconPath";
        private const string likePropertyName = "Like";
        private const string laterPropertyName = "Later";
        private const string showButtonsPropertyName = "ShowButtons";
        private const string showStatButtonPropertyName = "ShowStatButton";
        private const string numberOfPlaysPropertyName = "NumberOfPlays";
        private const string numberOfLikesPropertyName = "NumberOfLikes";
        private const string numberOfCommentsPropertyName = "NumberOfComments";
        private const string uploadedAgoTextPropertyName = "UploadedAgoText";
        /// <summary>
        /// Starts true, so the view treats comments as available until the first comments response
        /// arrives; HandleVideoCommentsResponse sets it false and back to true only for a non-empty
        /// list.
        /// </summary>
        private bool commentsAvailable = true;

        private const string likeBtnUp = "/Resources/Images/btn_like_up_105x80.png";
        private const string likeBtnDown = "/Resources/Images/btn_like_dwn_105x80.png";
        private const string laterBtnUp = "/Resources/Images/btn_later_up_105x80.png";
        private const string laterBtnDown = "/Resources/Images/btn_later_dwn_105x80.png";
        /// <summary>
        /// Both icons start on the "up" image and are put back there whenever a different video is
        /// selected.
        /// </summary>
        private string likeIconPath = likeBtnUp;
        private string laterIconPath = laterBtnUp;
        private string likedText = String.Empty;
        private string laterText = String.Empty;
        /// <summary>
        /// Empty until the first selection. watchLaterVideo does nothing while it is empty, and
        /// HandleVideoInfoResponse empties it again when a video is not found, so selecting that
        /// same ID later is not skipped by the equality check in OnVideoSelected.
        /// </summary>
        private string videoID = String.Empty;
        private string uploadedAgo = String.Empty;

        /// <summary>
        /// Public stream of whether the current video's privacy is "ANYBODY"; a late subscriber
        /// still receives the latest value.
        /// </summary>
        public ISubject<bool> VideoDetailsPrivacy;
        private string videoThumbnailUrl = String.Empty;
        private string ownerThumbnailUrl = String.Empty;
        private string numberOfPlays;
        private string numberOfLikes;
        private string numberOfComments;
        private bool liked;
        private bool onWatchLater;
        private bool showButtons;
        private bool showStatButton;
        private Videos videoDetails;
        private ObservableCollection<CommentInfo> commentList;

        public VideoDetailsViewModel() : base()
        {
            // A buffer of one replays only the most recent flag, and values are delivered on the
            // dispatcher scheduler taken from the services.
            VideoDetailsPrivacy = new ReplaySubject<bool>(1, this.Services().Schedulers.Dispatcher);

            // Seeded with false so subscribers get a value before any details have loaded.
            VideoDetailsPrivacy.OnNext(false);

            // Commands are created here so bindings find them non-null from the start.
            this.RegisterCommands();

            // OnVideoSelected filters on TargetView itself, while ReloadComments refetches on
            // every CommentsUpdatedArgs, whatever its content.
            Messenger.Default.Register<VideoSelectedArgs>(this, this.OnVideoSelected);
            Messenger.Default.Register<CommentsUpdatedArgs>(this, this.ReloadComments);
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Clean own resources if needed
            if (commentList != null)
            {
                // After this the list is null; the next comments response builds a fresh
                // collection because HandleVideoCommentsResponse checks CommentList for null.
                commentList.Clear();
                commentList = null;
            }
        }


        /// <summary>
        /// Handles only messages whose TargetView is the details view; all others are ignored.
        /// </summary>
        private void OnVideoSelected(VideoSelectedArgs e)
        {
            if(e.TargetView == ViewHandler.Views.VideoDetailsView)
            {
                // A logged-in user looking at someone else's video gets the like and later
                // buttons; everyone else loses them, and the stat button is switched on for Plus
                // users only, otherwise left as it was.
                if (UserSettings.Instance.IsLoggedIn && !ViewModelLocator.MyVideosStatic.CheckIfOwnVideo(e.ReadVideoId))
                {
                    ShowButtons = true;
                    ShowStatButton = false;
                }
                else
                {
                    ShowButtons = false;
                    if(UserSettings.Instance.IsPlus)
                    {
                        ShowStatButton = true;
                    }
                }

                // A refresh refetches the details and watch-later status for the current videoID
                // and returns before videoID is reassigned or comments are reloaded, so the ID
                // carried by the message is not used here.
                if (e.RefreshNeeded)
                {
                    this.getVideoDetails();
                    this.checkWatchLaterStatus();
                    return;
                }

                // Same video and the base class reports no pending update: current data is kept
                // and nothing is requested.
                if (videoID.Equals(e.ReadVideoId) && !NeedUpdate)
                    return;

                // Switching videos resets the backing fields directly, so no change notifications
                // fire; the view picks up new values as responses set the properties. Nulling
                // videoDetails lets the VideoDetails setter accept the incoming object.
                // onWatchLater and liked are not reset here, so they keep the previous video's
                // values until their responses land.
                if (!videoID.Equals(e.ReadVideoId))
                {
                    likeIconPath = likeBtnUp;
                    laterIconPath = laterBtnUp;
                    videoThumbnailUrl = String.Empty;
                    ownerThumbnailUrl = String.Empty;
                    uploadedAgo = String.Empty;
                    videoDetails = null;
                    numberOfComments = null;
                    numberOfLikes = null;
                    numberOfPlays = null;
                    if (commentList != null)
                        commentList.Clear();
                }
                // Privacy reads as false until the new details arrive.
                VideoDetailsPrivacy.OnNext(false);

                // Assigned before the three requests below because each builds its URL from
                // videoID.
                videoID = e.ReadVideoId;

                this.getVideoDetails();
                this.getVideoComments();
                this.checkWatchLaterStatus();
            }
        }

        /// <summary>
        /// Also called after a successful comment removal; it always refetches the same first slice
        /// of comments.
        /// </summary>
        public void ReloadComments(CommentsUpdatedArgs e)
        {
                this.getVideoComments();
        }

        /// <summary>
        /// When GetVideoInfoUrl sets the out flag tip to true, no request is sent; otherwise the
        /// URL goes out as a GET tagged VideoInfo so HandleResponse routes the reply.
        /// </summary>
        private void getVideoDetails()
        {
            bool tip;
            var url = VideoMethods.GetVideoInfoUrl(out tip, videoID);
            if (!tip)
                SendRequest(new RequestInfo(RequestInfo.RequestType.VideoInfo, url, "GET", null));
        }

        private void getVideoComments()
        {
            bool tip;
            // The fixed arguments 1 and 30 are the only ones used in this class, so every comment
            // fetch, including reloads, requests the same slice.
            var url = VideoMethods.GetVideoCommentsUrl(out tip, videoID, 1, 30);
            if (!tip)
                SendRequest(new RequestInfo(RequestInfo.RequestType.VideoComments, url, "GET", null));
        }

        /// <summary>
        /// Returns false when details have not loaded yet, because the NullReferenceException from
        /// videoDetails.Owner is caught, and also when the user ID is null or differs from the
        /// owner's.
        /// </summary>
        private bool checkVideoOwner()
        {
            try
            {
                if (videoDetails.Owner != null && UserSettings.Instance.UserId.Equals(videoDetails.Owner.Id))
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void shareVideo()
        {
            try
            {
                // Sharing needs loaded details, at least one URL and a non-empty title; only the
                // first URL is passed on. Any exception, for example a null Urls, is swallowed and
                // nothing happens.
                if (videoDetails != null && videoDetails.Urls.UrlItems.Count > 0 && !String.IsNullOrEmpty(videoDetails.Title))
                {
                    // The message goes out before the view switch, carrying the URL and title for
                    // the share view.
                    Messenger.Default.Send<VideoSelectedArgs>(new VideoSelectedArgs(videoDetails.Urls.UrlItems[0].Content, ViewHandler.Views.ShareView, null, videoDetails.Title, false));
                    ViewHandler.ChangeView(ViewHandler.Views.ShareView);
                }
            }
            catch (Exception)
            {
            }
        }

        private void checkWatchLaterStatus()
        {
            // An empty URL means no request is sent; when a request is sent,
            // HandleGetWatchLaterResponse decides the status by searching the returned list for
            // videoID.
            string url = AlbumMethods.GetWatchLaterVideos(false, 1, 30);

            if (!string.IsNullOrEmpty(url))
            {
                SendRequest(new RequestInfo(RequestInfo.RequestType.GetWatchLater, url, "GET", null));
            }
        } 
       


        /// <summary>
        /// Sorts input in place with ListBubbleSort, then appends to output (without clearing it)
        /// each parent, a comment whose ReplyTo equals its own ID, followed by its direct replies,
        /// which are marked IsChild. A reply whose ReplyTo matches no parent is not added. Example,
        /// if the sort keeps this order: IDs 1 (ReplyTo 1), 2 (ReplyTo 1), 3 (ReplyTo 3), 4
        /// (ReplyTo 2) give output 1, 2, 3, with 2 marked as a child and 4 left out.
        /// </summary>
        public static void commentsSort(ObservableCollection<CommentInfo> input, ObservableCollection<CommentInfo> output)
        {
            ListBubbleSort.BubbleSort(input);

            // Both queries are lazy and are evaluated again for every parent, so the work grows
            // with parents times comments.
            var parents = input.Where(item => item.Comment.ReplyTo == item.Comment.ID);
            var children = input.Where(item => item.Comment.ReplyTo != item.Comment.ID);

            foreach (var parent in parents)
            {
                output.Add(parent);

                foreach (var child in children.Where(child => child.Comment.ReplyTo == parent.Comment.ID))
                {
                    output.Add(child);
                    child.IsChild = true;
                }
            }
        }

        /// <summary>
        /// Routes each reply by the RequestType stored in its RequestInfo. EditComment replies are
        /// ignored. Any exception from deserializing or handling is swallowed, so a malformed reply
        /// can leave a handler's updates half applied.
        /// </summary>
        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            try
            {
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.GetWatchLater:
                        this.HandleGetWatchLaterResponse(strResponse);
                        break;

                    case RequestInfo.RequestType.AddToWatchLater:
                        this.HandleAddToWatchLaterResponse(strResponse);
                        break;

                    case RequestInfo.RequestType.VideoInfo:
                        this.HandleVideoInfoResponse(strResponse);
                        break;

                    case RequestInfo.RequestType.VideoComments:
                        this.HandleVideoCommentsResponse(strResponse);
                        break;

                    case RequestInfo.RequestType.RemoveComment:
                        this.HandleRemoveCommentResponse(strResponse);
                        break;

                    case RequestInfo.RequestType.LikedVideo:
                        this.HandleLikedVideoResponse(strResponse);
                        break;

                    case RequestInfo.RequestType.RemoveFromWatchLater:
                        this.HandleRemoveFromWatchLaterResponse(strResponse);
                        break;

                    case RequestInfo.RequestType.EditComment:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// On "ok", marks the video as off the watch-later list, restores the add label and the up
        /// icon, and asks the My Videos watch-later list and the main view to refresh. Any other
        /// status changes nothing, so the next press tries the removal again.
        /// </summary>
        private void HandleRemoveFromWatchLaterResponse(string strResponse)
        {
            var responseObject = ValrariaJsonConverter.Deserialize<EmptyResponse>(strResponse);
            if (responseObject.Status == "ok")
            {
                onWatchLater = false;
                Later = AppResources.VIDEOPLAYER_WATCHLATER_STRING;
                LaterIconPath = laterBtnUp;
                Messenger.Default.Send<MyVideosArgs>(new MyVideosArgs(ViewHandler.Views.MyVideosView, MyVideosArgs.MyVideosViewIds.WatchLater, true));
                Messenger.Default.Send<MainViewArgs>(new MainViewArgs(ViewHandler.Views.MainView, MainViewArgs.MainViewUpdateIds.WatchLater));

            }
        }

        /// <summary>
        /// Mirror of the removal handler: on "ok" the video counts as on the list and the button
        /// shows the remove label and the down icon.
        /// </summary>
        private void HandleAddToWatchLaterResponse(string strResponse)
        {
            var responseObject = ValrariaJsonConverter.Deserialize<EmptyResponse>(strResponse);
            if (responseObject.Status == "ok")
            {
                onWatchLater = true;
                Later = AppResources.VIDEOPLAYER_REMOVELATER_STRING;
                LaterIconPath = laterBtnDown;
                Messenger.Default.Send<MyVideosArgs>(new MyVideosArgs(ViewHandler.Views.MyVideosView, MyVideosArgs.MyVideosViewIds.WatchLater, true));
                Messenger.Default.Send<MainViewArgs>(new MainViewArgs(ViewHandler.Views.MainView, MainViewArgs.MainViewUpdateIds.WatchLater));

            }
        }

        /// <summary>
        /// The status is set only for an "ok" reply with a non-null list: finding videoID anywhere
        /// in it selects the remove label, and not finding it selects the add label. Any other
        /// reply leaves the previous state.
        /// </summary>
        private void HandleGetWatchLaterResponse(string strResponse)
        {
            var responseObject = ValrariaJsonConverter.Deserialize<WatchLaterStatus>(strResponse);
            if (responseObject.Status == "ok" && responseObject.Videos.Video != null)
            {
                for (int i = 0; i < responseObject.Videos.Video.Count; i++)
                {
                    if (string.Equals(responseObject.Videos.Video[i].VideoID, videoID))
                    {
                        onWatchLater = true;
                        Later = AppResources.VIDEOPLAYER_REMOVELATER_STRING;
                        LaterIconPath = laterBtnDown;
                        return;
                    }
                }
                onWatchLater = false;
                Later = AppResources.VIDEOPLAYER_WATCHLATER_STRING;
                LaterIconPath = laterBtnUp;
            }
        }

        /// <summary>
        /// Flips liked on success because likeVideo requested the opposite of the current value;
        /// the details fetch below then sets liked again from IsLike.
        /// </summary>
        private void HandleLikedVideoResponse(string strResponse)
        {
            var responseObject = ValrariaJsonConverter.Deserialize<EmptyResponse>(strResponse);
            if (responseObject.Status == "ok")
            {
                if (liked)
                {
                    liked = false;
                    Like = AppResources.VIDEOPLAYER_LIKE_STRING;
                    LikeIconPath = likeBtnUp;
                }
                else
                {
                    liked = true;
                    Like = AppResources.VIDEOPLAYER_UNLIKE_STRING;
                    LikeIconPath = likeBtnDown;
                }

                Messenger.Default.Send<MyVideosArgs>(new MyVideosArgs(ViewHandler.Views.MyVideosView, MyVideosArgs.MyVideosViewIds.Likes, true));
                Messenger.Default.Send<MainViewArgs>(new MainViewArgs(ViewHandler.Views.MainView, MainViewArgs.MainViewUpdateIds.Like));
                // The details are read again for the new like count, as the player's like has them read.
                this.getVideoDetails();
            }
        }

        /// <summary>
        /// Success reloads the comments from the server rather than removing the item locally; any
        /// other status shows an error note.
        /// </summary>
        private void HandleRemoveCommentResponse(string strResponse)
        {
            var responseObject = ValrariaJsonConverter.Deserialize<RemoveComment>(strResponse);
            if (responseObject.Status == "ok")
            {
                ReloadComments(new CommentsUpdatedArgs());
            }
            else
            {
                ErrorMessages.ShowNote(AppResources.ERROR_COMMENT_CAPTION, AppResources.ERROR_COMMENT_CANNOT_REMOVE);
            }

        }

        /// <summary>
        /// The existing collection is cleared rather than replaced, so views keep the same bound
        /// instance. CommentsAvailable goes false first and becomes true only for a non-empty "ok"
        /// list.
        /// </summary>
        private void HandleVideoCommentsResponse(string strResponse)
        {
            var responseObject = ValrariaJsonConverter.Deserialize<VideoComments>(strResponse);
            if (CommentList == null)
                CommentList = new ObservableCollection<CommentInfo>();
            else
                CommentList.Clear();
            this.CommentsAvailable = false;

            if (responseObject.Status == "ok" && responseObject.Comments.CommentList != null && responseObject.Comments.CommentList.Count > 0)
            {
                // Each CommentInfo carries a small portrait thumbnail, the day count since
                // creation as text, and whether the current user wrote it. The query is lazy and
                // runs when the collection below is built; a null Comments object throws, which
                // HandleResponse swallows, leaving an empty list.
                var list = responseObject.Comments.CommentList.Select(item => new CommentInfo(item, getThumbnailInList(ThumbnailSize.Small, item.Author.Portraits.Portrait, ThumbnailOrientation.Portrait), DatesDifference.CalcDays(item.Datecreate).ToString(), (item.Author.Id == UserSettings.Instance.UserId)));

                this.CommentsAvailable = true;            
                
                commentsSort(new ObservableCollection<CommentInfo>(list), CommentList);
            }
        }

        private void HandleVideoInfoResponse(string strResponse)
        {
            var responseObject = ValrariaJsonConverter.Deserialize<VideosDetail>(strResponse);
            // A missing Videos list resets videoID, shows a not-found note and navigates back; the
            // next condition is then false, so nothing else is set.
            if (responseObject.Videos == null)
            {
                videoID = String.Empty;
                ErrorMessages.ShowNote(AppResources.VIDEOPLAYER_CAPTION, AppResources.VIDEODETAILS_VIDEO_NOT_FOUND);
                ViewHandler.GoBack();
            }

            if (responseObject.Status == "ok" && responseObject.Videos != null && responseObject.Videos.Count > 0)
            {
                // Set first because the thumbnail code below reads the videoDetails field through
                // this setter's assignment.
                VideoDetails = responseObject.Videos[0];
                // "N0" with the invariant culture groups thousands with commas and shows no
                // decimals, for example 12345 becomes "12,345".
                NumberOfPlays = responseObject.Videos[0].NumberOfPlays.ToString("N0", CultureInfo.InvariantCulture);
                NumberOfComments = responseObject.Videos[0].NumberOfComments.ToString("N0", CultureInfo.InvariantCulture);
                NumberOfLikes = responseObject.Videos[0].NumberOfLikes.ToString("N0", CultureInfo.InvariantCulture);
                // IsLike is compared as text; only "1" counts as liked.
                if (String.Equals(responseObject.Videos[0].IsLike, "1"))
                {
                    liked = true;
                    Like = AppResources.VIDEOPLAYER_UNLIKE_STRING;
                    LikeIconPath = likeBtnDown;
                }
                else
                {
                    liked = false;
                    Like = AppResources.VIDEOPLAYER_LIKE_STRING;
                    LikeIconPath = likeBtnUp;
                }

                // Owner thumbnail and upload text are set only inside this check, so with no video
                // thumbnails they keep whatever they held before.
                if (this.videoDetails.VideoThumbnails.Thumbnails != null)
                {
                    VideoThumbnail = getThumbnailInList(ThumbnailSize.Medium, this.videoDetails.VideoThumbnails.Thumbnails, ThumbnailOrientation.Landscape);
                    OwnerThumbnail = getThumbnailInList(ThumbnailSize.Medium, this.videoDetails.Owner.Portraits.Portrait, ThumbnailOrientation.Portrait);
                    var days = DatesDifference.CalcDays(this.videoDetails.UploadDate);

                    // A null day count leaves UploadedAgoText unchanged; otherwise its string form
                    // goes through DayConverter.
                    if (days != null)
                        UploadedAgoText = DayConverter.Convert(days.ToString());
                }
            }
        }

        /// <summary>
        /// Bound by the view; each is assigned once in RegisterCommands and has a private setter.
        /// </summary>
        public RelayCommand OpenVideoCommand { get; private set; }
        public RelayCommand OpenAdd { get; private set; }
        public RelayCommand AddComment { get; private set; }
        public RelayCommand<CommentInfo> RemoveComment { get; private set; }
        public RelayCommand<CommentInfo> EditComment { get; private set; }
        public RelayCommand ShareButtonClicked { get; private set; }
        public RelayCommand LikeButtonClicked { get; private set; }
        public RelayCommand WatchLaterButtonClicked { get; private set; }

        protected void RegisterCommands()
        {
            this.OpenVideoCommand = new RelayCommand(this.OpenVideo);
            this.OpenAdd = new RelayCommand(this.OpenAddVideo);
            this.AddComment = new RelayCommand(this.addComment);
            this.RemoveComment = new RelayCommand<CommentInfo>(this.removeComment);
            this.EditComment = new RelayCommand<CommentInfo>(this.editComment);
            this.ShareButtonClicked = new RelayCommand(this.shareVideo);
            this.LikeButtonClicked = new RelayCommand(this.likeVideo);
            this.WatchLaterButtonClicked = new RelayCommand(this.watchLaterVideo);
        }

        /// <summary>
        /// Requests the opposite of the current liked value; local state changes only when the "ok"
        /// reply arrives.
        /// </summary>
        private void likeVideo()
        {
            bool tip = false;
            var url = VideoMethods.SetLikeForVideo(out tip, videoID, !liked);
            if (!tip && !String.IsNullOrEmpty(url))
                SendRequest(new RequestInfo(RequestInfo.RequestType.LikedVideo, url, "GET", null));
        }

        /// <summary>
        /// onWatchLater decides between the remove and add requests, and it changes only in the
        /// reply handlers.
        /// </summary>
        private void watchLaterVideo()
        {
            if (!string.IsNullOrEmpty(videoID))
            {
                bool tip = false;
                if (onWatchLater)
                {
                    var url = AlbumMethods.RemoveVideoFromWatchLater(out tip, videoID);
                    if (!tip && !String.IsNullOrEmpty(url))
                        SendRequest(new RequestInfo(RequestInfo.RequestType.RemoveFromWatchLater, url, "GET", null));
                }
                else
                {
                    var url = AlbumMethods.AddToWatchLater(out tip, videoID);
                    if (!tip && !String.IsNullOrEmpty(url))
                        SendRequest(new RequestInfo(RequestInfo.RequestType.AddToWatchLater, url, "GET", null));
                }
            }
        }

        private void OpenVideo()
        {
            // The ownership flag from checkVideoOwner travels with the ID, and the message goes
            // out before the view switch.
            Messenger.Default.Send<VideoSelectedArgs>(new VideoSelectedArgs(videoID, ViewHandler.Views.VideoPlayerView, null, null, checkVideoOwner()));
            ViewHandler.ChangeView(ViewHandler.Views.VideoPlayerView);
        }

        private void OpenAddVideo()
        {
            // Opens the add view for this video with CollectionIds.All and a false flag.
            Messenger.Default.Send<CollectionArgs>(new CollectionArgs(ViewHandler.Views.AddVideoView, videoID, CollectionArgs.CollectionIds.All, false));
            ViewHandler.ChangeView(ViewHandler.Views.AddVideoView);
        }

        public void addComment()
        {
            // Opens the comments page in "add" mode; -1 takes the place of the comment ID that
            // editComment passes.
            Messenger.Default.Send<CommentArgs>(new CommentArgs(ViewHandler.Views.CommentsPage, "add", -1, videoID));
            ViewHandler.ChangeView(ViewHandler.Views.CommentsPage);
        }

        public void editComment(CommentInfo ci)
        {
            Messenger.Default.Send<CommentArgs>(new CommentArgs(ViewHandler.Views.CommentsPage, "edit", ci.Comment.ID, videoID));
            ViewHandler.ChangeView(ViewHandler.Views.CommentsPage);
        }

        public void removeComment(CommentInfo ci)
        {
            bool tip = false;
            // The comment ID is formatted with the invariant culture; HandleRemoveCommentResponse
            // then reloads the list on success.
            var url = VideoMethods.RemoveVideoComment(out tip, videoID, ci.Comment.ID.ToString(CultureInfo.InvariantCulture));
            if (!tip)
                SendRequest(new RequestInfo(RequestInfo.RequestType.RemoveComment, url, "GET", null));
        }

        /// <summary>
        /// The <see cref="VideoThumbnail" /> property's name.
        /// </summary>
        public string VideoThumbnail
        {
            get
            {
                return this.videoThumbnailUrl;
            }

            set
            {
                // Null and unchanged values are ignored, but an empty string is accepted.
                if (value != null && value != this.videoThumbnailUrl)
                {
                    this.videoThumbnailUrl = value;
                    this.RaisePropertyChanged(videoThumbnailUrlPropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="OwnerThumbnail" /> property's name.
        /// </summary>
        public string OwnerThumbnail
        {
            get
            {
                return this.ownerThumbnailUrl;
            }

            set
            {
                if (value != null && value != this.ownerThumbnailUrl)
                {
                    this.ownerThumbnailUrl = value;
                    this.RaisePropertyChanged(ownerThumbnailUrlPropertyName);
                }
            }
        }

        /// <summary>
        /// Sets and gets the VideoDetails property.
        /// </summary>
        public Videos VideoDetails
        {
            get
            {
                return videoDetails;
            }

            set
            {
                // Ignores null and values equal to the current one. On a change it pushes whether
                // Privacy, upper-cased with the invariant culture, equals "ANYBODY", so "anybody"
                // gives true; a null Privacy throws here.
                if (value != null && !value.Equals(videoDetails))
                {
                    videoDetails = value;
                    this.VideoDetailsPrivacy.OnNext(videoDetails.Privacy.ToUpperInvariant() == "ANYBODY");
                    this.RaisePropertyChanged(videoDetailsPropertyName);             
                }
            }
        }

        /// <summary>
        /// Sets and gets the CommentList property.
        /// </summary>
        public ObservableCollection<CommentInfo> CommentList
        {
            get
            {
                return this.commentList;
            }

            set
            {
                // ObservableCollection does not override Equals, so this compares references. The
                // previous collection is cleared before being dropped, which also empties it for
                // anyone still holding it.
                if (value != null && !value.Equals(commentList))
                {
                    if(commentList != null)
                    {
                        commentList.Clear();
                        commentList = null;
                    }
                    commentList = value;
                    this.RaisePropertyChanged(videoCommentsPropertyName);
                }
            }
        }

        public bool CommentsAvailable
        {
            get
            {
                return this.commentsAvailable;
            }

            set
            {
                // Also raises CanWriteComment, since that property reads login state live and has
                // no setter to raise its own notification.
                if (this.commentsAvailable != value)
                {
                    this.commentsAvailable = value;
                    this.RaisePropertyChanged("CommentsAvailable");
                    this.RaisePropertyChanged("CanWriteComment");
                }
            }
        }

        public bool CanWriteComment
        {
            get
            {
                return UserSettings.Instance.IsLoggedIn;
            }
        }

        public string UploadedAgoText
        {
            get
            {
                return uploadedAgo;
            }

            set
            {
                // Unlike the other text setters, this accepts null and raises a notification even
                // when the value is unchanged.
                uploadedAgo = value;
                this.RaisePropertyChanged(uploadedAgoTextPropertyName);
            }
        }

        public string LikeIconPath
        {
            get
            {
                return likeIconPath;
            }

            set
            {
                // Null or empty paths are ignored, so the icon always keeps a valid image.
                if (!String.IsNullOrEmpty(value) && value != likeIconPath)
                {
                    likeIconPath = value;
                    this.RaisePropertyChanged(likeIconPathPropertyName);
                }
            }
        }

        public string LaterIconPath
        {
            get
            {
                return laterIconPath;
            }

            set
            {
                if (!String.IsNullOrEmpty(value) && value != laterIconPath)
                {
                    laterIconPath = value;
                    this.RaisePropertyChanged(laterIconPathPropertyName);
                }
            }
        }

        public string Later
        {
            get
            {
                return laterText;
            }

            set
            {
                // Empty text is ignored, so the label stays blank until a watch-later response
                // sets it.
                if (!String.IsNullOrEmpty(value) && value != laterText)
                {
                    laterText = value;
                    this.RaisePropertyChanged(laterPropertyName);
                }
            }
        }

        public string Like
        {
            get
            {
                return likedText;
            }

            set
            {
                // Empty text is ignored, so the label stays blank until the video info or like
                // response sets it.
                if (!String.IsNullOrEmpty(value) && value != likedText)
                {
                    likedText = value;
                    this.RaisePropertyChanged(likePropertyName);
                }
            }
        }

        public bool ShowStatButton 
        {
            get 
            {
                return showStatButton;
            }
            set
            {
                // Raises a notification on every set, even when the value is unchanged.
                showStatButton = value;
                this.RaisePropertyChanged(showStatButtonPropertyName);
            }
        }

        public bool ShowButtons
        {
            get
            {
                return showButtons;
            }

            set
            {
                showButtons = value;
                this.RaisePropertyChanged(showButtonsPropertyName);
            }
        }

        public string NumberOfPlays
        {
            get
            {
                return numberOfPlays;
            }
            set
            {
                // These count setters take the preformatted text from HandleVideoInfoResponse;
                // they are set to null through their fields when the video changes.
                numberOfPlays = value;
                this.RaisePropertyChanged(numberOfPlaysPropertyName);
            }
        }

        public string NumberOfLikes
        {
            get
            {
                return numberOfLikes;
            }
            set
            {
                numberOfLikes = value;
                this.RaisePropertyChanged(numberOfLikesPropertyName);
            }
        }

        public string NumberOfComments
        {
            get
            {
                return numberOfComments;
            }
            set
            {
                numberOfComments = value;
                this.RaisePropertyChanged(numberOfCommentsPropertyName);
            }

        }

        /// <summary>
        /// Returns null when no proximity device exists or GetDefault throws; otherwise the caller
        /// owns the returned subscription and must dispose it. In Rx, Retry(3) subscribes to the
        /// publish up to three times in total, and the empty error handler swallows the last
        /// failure.
        /// </summary>
        [SuppressMessage("velnenex.Usage", "NV0002:RxSubscribeShouldHandleErrors", Justification = "Managed by .Retry()")]
        public IDisposable StartNfc()
        {
            ProximityDevice device;
            try
            {
                device = ProximityDevice.GetDefault();
                if (device == null)
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }

            var valrariaMobileUri = new UriBuilder
            {
                Scheme = "valraria",
                Host = "v",
                Path = this.videoID
            }.Uri;

            var nfcService = this.ServiceLocator().GetInstance<INfcService>();
            return nfcService.PublishUri(valrariaMobileUri).Retry(3).Subscribe(_ => { }, ex => { });
        }       
    }
}
