/*
 * Drives a page for writing or editing one comment on a video. A CommentArgs message sets the
 * mode, comment id and video id, then loads the video's comments and keeps only the thread around
 * the target comment; in edit mode it also prefills the text. The OK command edits or posts
 * through a GET request and navigates back straight away, without waiting for the reply. When the
 * server later answers "ok", a CommentsUpdatedArgs message goes out so other views can reload;
 * otherwise a localized note is chosen from the error code. Requests go out through
 * RequestBase.SendRequest, and HandleResponse receives the replies and switches on the request
 * type.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Valraria.Model.DataContracts.Comments;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.ValrariaApi.Activities;
using Valraria.Model.DataContracts.Thumbnails;
using Valraria.InfraStructure;
using System.Runtime.Serialization.Json;
using Thumbnails = Valraria.Model.DataContracts.Thumbnails;
using GalaSoft.MvvmLight.Messaging;
using Valraria.Resources;
using System.Globalization;
using Valraria.Converters;
using Valraria.Constants;
using Valraria.Resources.Localization;


using Settings = Valraria.InfraStructure.Utilities.Settings;
namespace Valraria.ViewModel
{
    public class CommentsViewModel : RequestBase
    {
        #region Command

        public RelayCommand CommentsPageOpened { get; internal set; }
        public RelayCommand OkCommand { get; internal set; }
        #endregion

        const string commentsPropertyName = "CommentList";
        public const string ModeTitlePropertyName = "ModeTitle";
        public const string CommentPropertyName = "Comment";
        ObservableCollection<CommentInfo> commentList;
        int videoId;
        int commentID;
        string mode;
        string modetitle = string.Empty;
        string _comment = "";

        public CommentsViewModel()
        {
            // Reloads with whatever Mode, CommentID and VideoID the last CommentArgs message left,
            // so the page needs a message before this does anything useful.
            CommentsPageOpened = new RelayCommand(() => getVideoComments());
            OkCommand = new RelayCommand(new Action(SaveChanges));
            // Page data arrives only through this messenger registration; nothing else sets
            // VideoID or CommentID.
            Messenger.Default.Register<CommentArgs>(this, messageReceived);
        }



        public override void Cleanup()
        {
            base.Cleanup();
        }

        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            // Any exception while parsing or filtering is swallowed here, so a malformed reply
            // leaves CommentList in its cleared state.
            try
            {
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.VideoComments:
                        VideoComments video = ValrariaJsonConverter.Deserialize<VideoComments>(strResponse);
                        #region Comments

                        // An existing list is cleared and reused rather than replaced, so views
                        // bound to it keep the same collection instance; only the first reply
                        // creates it.
                        if (CommentList == null)
                            CommentList = new ObservableCollection<CommentInfo>();
                        else
                            CommentList.Clear();


                        if (video.Status == "ok" && video.Comments.CommentList != null)
                        {

                            // parentID starts as CommentID, so if the target comment is missing
                            // the filter below reduces to that id and its direct replies.
                            Int32 parentID = CommentID;
                            Comment = "";
                            #region get parent
                            try
                            {
                                // First throws when no comment has CommentID, for example when the
                                // page was opened for a new comment; the empty catch below absorbs
                                // that and leaves Comment empty.
                                Comment comment = video.Comments.CommentList.Where(item => item.ID == CommentID).First();
                                if (Mode == "edit")
                                {
                                    Comment = comment.Text;
                                }
                                // The target's ReplyTo becomes the thread root, which brings the
                                // parent comment and the target's siblings into the filter.
                                parentID = comment.ReplyTo;
                            }
                            catch
                            {

                            }
                            #endregion


                            // Example: CommentID 7 replying to 3 keeps comment 7, replies to 7,
                            // comment 3 and every reply to 3. Each becomes a CommentInfo with a
                            // small portrait thumbnail, the day difference as text, and whether
                            // the author is the signed-in user.
                            IEnumerable<CommentInfo> comments = from item in video.Comments.CommentList where (item.ID == CommentID || item.ReplyTo == CommentID || item.ID == parentID || item.ReplyTo == parentID) select (new CommentInfo(item, getThumbnailInList(ThumbnailSize.Small, item.Author.Portraits.Portrait, ThumbnailOrientation.Portrait), DatesDifference.CalcDays(item.Datecreate).ToString(), item.Author.Id == Settings.UserSettings.Instance.UserId));
                            VideoDetailsViewModel.commentsSort(new ObservableCollection<CommentInfo>(comments), this.CommentList);
                        }

                        #endregion
                        break;
                    case RequestInfo.RequestType.AddNewComment:
                        // The reply's body is read only through Status and ErrorInfo.
                        AddVideoComment comentInfo = ValrariaJsonConverter.Deserialize<AddVideoComment>(strResponse);
                        if (comentInfo.Status == "ok")
                        {
                            // The message carries no data; listeners only learn that comments
                            // changed.
                            Messenger.Default.Send<CommentsUpdatedArgs>(new CommentsUpdatedArgs());
                        }
                        else if (comentInfo.ErrorInfo != null)
                        {
                            showErrorNote(comentInfo.ErrorInfo.ErrorCode);
                        }
                        break;
                    case RequestInfo.RequestType.EditComment:
                        // Edit replies are parsed with the RemoveComment contract, and the code
                        // reads only its Status and ErrorInfo.
                        RemoveComment deletedInfo = ValrariaJsonConverter.Deserialize<RemoveComment>(strResponse);
                        if (deletedInfo.Status == "ok")
                        {
                            Messenger.Default.Send<CommentsUpdatedArgs>(new CommentsUpdatedArgs());
                        }
                        else if (deletedInfo.ErrorInfo != null)
                        {
                            showErrorNote(deletedInfo.ErrorInfo.ErrorCode);
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        private void messageReceived(CommentArgs e)
        {

            // Messages aimed at other views are ignored.
            if (e.TargetView == ViewHandler.Views.CommentsPage)
            {
                // Mode is set first because its setter also picks ModeTitle.
                Mode = e.Mode;
                CommentID = e.CommentId;
                VideoID = e.VideoId;
                getVideoComments();
            }
        }

        private void getVideoComments()
        {
            if (this.CommentList != null)
            {
                this.CommentList.Clear();
            }
            Comment = string.Empty;
            // A CommentID of -1 skips loading, leaving the list and text cleared; only that exact
            // value is checked.
            if (CommentID != -1)
            {
                bool isUrlError = false;
                var ServerUrl =
                VideoMethods.GetVideoCommentsUrl(out isUrlError, VideoID.ToString(CultureInfo.InvariantCulture), 1, 30);

                // A URL error drops the load silently, with no note shown.
                if (!isUrlError)
                {
                    SendRequest(new RequestInfo(RequestInfo.RequestType.VideoComments,
                       ServerUrl, "GET", null));
                }
            }
        }

        private void showErrorNote(string errorCode)
        {
            string text = string.Empty;

            int val = 0;
            // A null or non-numeric code fails TryParse and leaves val at 0, which falls to the
            // internal-service-error text.
            int.TryParse(errorCode, out val);

            switch (val)
            {
                case 2:
                    text = AppResources.ERROR_COMMENT_CANNOT_COMMENT;
                    break;
                case 3:
                    text = AppResources.ERROR_COMMENT_BLANK;
                    break;
                case 99:
                    text = AppResources.ERROR_COMMENT_PERMISSION;
                    break;
                default:
                    text = AppResources.ERROR_INTERNAL_SERVICE_ERROR;
                    break;
            }
            ErrorMessages.ShowNote(AppResources.ERROR_COMMENT_CAPTION, text);
        }

        /// <summary>
        /// Only Mode "edit" edits comment commentID with the current text; any other mode,
        /// including null, posts a new comment. Both paths go back at once, so any failure note
        /// appears after leaving the page.
        /// </summary>
        public void SaveChanges()
        {
            switch (Mode)
            {
                case "edit":
                    editComment(commentID, Comment);
                    ViewHandler.GoBack();
                    break;
                default:
                    addNewComment(Comment);
                    ViewHandler.GoBack();
                    break;
            }
        }

        /// <summary>
        /// The comment text is handed to the URL builder and the request is sent as GET with no
        /// body.
        /// </summary>
        public void addNewComment(string comment, Int32? replyToId = null)
        {
            bool isUrlError = false;
            var ServerUrl =
            VideoMethods.SetVideoComment(out isUrlError, VideoID.ToString(CultureInfo.InvariantCulture), comment, replyToId);

            if (!isUrlError)
            {
                SendRequest(new RequestInfo(RequestInfo.RequestType.AddNewComment,
                   ServerUrl, "GET", null));
            }
        }

        /// <summary>
        /// Like addNewComment, the new text goes into the URL built by EditVideoComment and is sent
        /// as GET.
        /// </summary>
        public void editComment(Int32 id, string comment)
        {
            bool isUrlError = false;
                var ServerUrl =
                VideoMethods.EditVideoComment(out isUrlError, VideoID.ToString(CultureInfo.InvariantCulture), id.ToString(CultureInfo.InvariantCulture), comment);

                if (!isUrlError)
                {
                    SendRequest(new RequestInfo(RequestInfo.RequestType.EditComment,
                       ServerUrl, "GET", null));
                }
        }

        #region public properties

        /// <summary>
        /// The setter raises a change notification even when the same instance is assigned again.
        /// </summary>
        public ObservableCollection<CommentInfo> CommentList
        {
            get
            {
                return this.commentList;
            }
            set
            {
                this.commentList = value;
                this.RaisePropertyChanged(commentsPropertyName);
            }
        }

        /// <summary>
        /// VideoID and CommentID raise no change notification; they are only inputs for the next
        /// request.
        /// </summary>
        public int VideoID
        {
            get { return this.videoId; }
            set { this.videoId = value; }
        }

        public Int32 CommentID
        {
            get { return this.commentID; }
            set { this.commentID = value; }
        }

        public string Mode
        {
            get { return this.mode; }
            set
            {
                // "edit" selects the edit title and any other value the plain comments title; the
                // title is set before the field is stored.
                switch (value)
                {
                    case "edit":
                        ModeTitle = AppResources.COMMENTS_EDIT_PAGENAME;
                        break;
                    default:
                        ModeTitle = AppResources.COMMENTS_PAGE_NAME;
                        break;
                }
                mode = value;
            }
        }


        public string ModeTitle
        {
            get
            {
                return modetitle;
            }

            set
            {
                // Assigning the same title raises no notification.
                if (modetitle == value)
                {
                    return;
                }

                modetitle = value;

                RaisePropertyChanged(ModeTitlePropertyName);
            }
        }


        /// <summary>
        /// This holds the text that SaveChanges sends. It is cleared on every load and refilled
        /// from the server only in edit mode; assigning an equal value raises no notification.
        /// </summary>
        public string Comment
        {
            get
            {
                return _comment;
            }

            set
            {
                if (_comment == value)
                {
                    return;
                }

                _comment = value;


                RaisePropertyChanged(CommentPropertyName);
            }
        }

        #endregion
    }
}
