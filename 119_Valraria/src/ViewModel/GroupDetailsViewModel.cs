/*
 * Shows the videos of one group and lets the user open a video or remove it from the group. A
 * GroupArgs message for the group details view stores the group id and title, drops the old list
 * and requests the group's videos. The reply becomes a new VideoList, with each item's small
 * landscape thumbnail URL computed first. Removal sends the video id as the request's message id,
 * so HandleResponse can find and drop the matching row and then send a CollectionArgs message for
 * the collections view's groups. GroupArgs is the message that carries the target view, group id
 * and title.
 */
using System;
using GalaSoft.MvvmLight;
using Valraria.InfraStructure;
using Valraria.InfraStructure.Utilities;
using Valraria.Model;
using Valraria.Model.DataContracts;
using Valraria.Model.DataContracts.Group;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using velneNex.Umbrella.Views.Phone.Controls;
using Valraria.InfraStructure.ValrariaApi.Activities;
using Valraria.Constants;
using Valraria.Resources.Localization;

namespace Valraria.ViewModel
{
    public class GroupDetailsViewModel : RequestBase
    {
        const string groupTitlePropertyName = "GroupTitle";
        const string videoListPropertyName = "VideoList";

        ObservableCollection<GroupVideoItem> videoList;
        string groupId;
        string groupTitle;

        public GroupDetailsViewModel()
        {
            Messenger.Default.Register<GroupArgs>(this, loadAlbum);

            createCommands();
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // After base cleanup, the video collection is emptied in place and its reference is
            // released.
            this.CleanLists();
        }

        #region Public Properties

        public string GroupTitle
        {
            get
            {
                return groupTitle;
            }
            set
            {
                // Null, empty and unchanged titles are ignored, so a notification goes out only on
                // a real change.
                if (!string.IsNullOrEmpty(value))
                {
                    if (value != groupTitle)
                    {
                        groupTitle = value;
                        RaisePropertyChanged(groupTitlePropertyName);
                    }
                }
            }
        }
        public ObservableCollection<GroupVideoItem> VideoList
        {
            get
            {
                return videoList;
            }
            set
            {
                // Null and the same instance are ignored. The old collection is emptied before it
                // is replaced, which also empties it for anyone still holding it.
                if (value != null && (!value.Equals(this.videoList)))
                {
                    if (this.videoList != null)
                        this.videoList.Clear();

                    videoList = value;
                    RaisePropertyChanged(videoListPropertyName);
                }
            }
        }
        #endregion
        #region Command

        public RelayCommand<GroupVideoItem> RemoveVideoFromGroup { get; private set; }
        public RelayCommand<GroupVideoItem> OpenSelectedVideo { get; private set; }
        #endregion


        private void createCommands()
        {
            // Both commands take the tapped GroupVideoItem as their parameter.
            RemoveVideoFromGroup = new RelayCommand<GroupVideoItem>(new Action<GroupVideoItem>(msg =>
            {
                this.removeVideo(msg);
            }));
            OpenSelectedVideo = new RelayCommand<GroupVideoItem>(new Action<GroupVideoItem>(msg =>
            {
                this.openVideo(msg);
            }));
        }

        /// <summary>
        /// A null item is ignored, and the removal uses the group id stored by the last GroupArgs
        /// message. The return value is always null.
        /// </summary>
        private object removeVideo(GroupVideoItem msg)
        {
            if (msg != null)
            {
                this.removeVideo(this.groupId, msg.VideoId.ToString());
            }
            return null;
        }

        private object openVideo(GroupVideoItem msg)
        {
            if (msg != null)
            {
                // The video id goes out as text through the messenger, then the view moves forward
                // to the details page.
                Messenger.Default.Send<VideoSelectedArgs>(new VideoSelectedArgs(msg.VideoId.ToString(), ViewHandler.Views.VideoDetailsView, null, null, false));
                ViewHandler.ChangeView(ViewHandler.Views.VideoDetailsView, null, NavigationStrategy.ForwardNormal);
            }
            return null;
        }

        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            try
            {
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.GroupGetVideos:
                        GroupVideos groupsInfo = ValrariaJsonConverter.Deserialize<GroupVideos>(strResponse);

                        // An "ok" reply with no videos still yields an empty list. A reply that is
                        // not "ok" leaves VideoList null, because loadAlbum already released it.
                        if (groupsInfo.Status == "ok" && groupsInfo.Videos.GroupVideoList == null)
                            VideoList = new ObservableCollection<GroupVideoItem>();

                        if (groupsInfo.Status == "ok" && groupsInfo.Videos.GroupVideoList != null)
                        {
                            foreach (GroupVideoItem item in groupsInfo.Videos.GroupVideoList)
                            {
                                // Items without thumbnails keep their existing
                                // SelectedThumbnailUrl.
                                if (item.Thumbnails.Thumbnail != null)
                                {
                                    item.SelectedThumbnailUrl = this.getThumbnailInList(ThumbnailSize.Small, item.Thumbnails.Thumbnail, ThumbnailOrientation.Landscape);
                                }
                            }
                            VideoList = new ObservableCollection<GroupVideoItem>(groupsInfo.Videos.GroupVideoList);
                        }
                        break;
                    case RequestInfo.RequestType.RemoveVideoFromGroup:
                        var emptyResp = ValrariaJsonConverter.Deserialize<EmptyResponse>(strResponse);

                        if (emptyResp.Status == "ok")
                        {
                            // info.MessageId is the video id text set by removeVideo. Example:
                            // removing video 42 sends "42", and the first row whose VideoId prints
                            // as "42" is removed; the loop stops there, so only one row goes.
                            if (!string.IsNullOrEmpty(info.MessageId) && videoList != null)
                            {
                                for (int i = 0; i < VideoList.Count; i++)
                                {
                                    if (VideoList[i].VideoId.ToString().Equals(info.MessageId))
                                    {
                                        VideoList.RemoveAt(i);
                                        Messenger.Default.Send<CollectionArgs>(new CollectionArgs(ViewHandler.Views.CollectionsView, null, CollectionArgs.CollectionIds.Groups, true));
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any status other than "ok" shows the removal error and leaves the
                            // list unchanged.
                            ErrorMessages.ShowNote(AppResources.ERROR_REMOVE_VIDEO_CAPTION, AppResources.ERROR_REMOVE_VIDEO);
                            return;
                        }

                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        private void loadAlbum(GroupArgs e)
        {
            if (e.TargetView == ViewHandler.Views.GroupDetailsView)
            {
                groupId = e.GroupId;
                // The backing field is written directly, so an empty title is still stored,
                // unlike the GroupTitle setter; the change notification is raised here.
                groupTitle = e.GroupTitle;
                RaisePropertyChanged(groupTitlePropertyName);

                // The previous group's videos are cleared before the request, so they are not
                // shown while the new list loads.
                CleanLists();

                getGroupVideos();
            }
        }

        private void getGroupVideos()
        {
            bool isUrlError = false;
            var ServerUrl = Groups.GetGroupVideosUrl(out isUrlError, groupId, true, "newest", 1, 30);

            // The request is sent only when the builder reports no error and returns a non-empty
            // URL; otherwise nothing happens and no note is shown.
            if (!isUrlError && (ServerUrl != null) && (ServerUrl.Length > 0))
            {
                SendRequest(new RequestInfo(RequestInfo.RequestType.GroupGetVideos,
                   ServerUrl, "GET", null));
            }
        }

        private void removeVideo(string groupId, string videoId)
        {
            bool isUrlError = false;
            var ServerUrl = Groups.removeVideoFromGroup(out isUrlError, groupId, videoId);

            if (!isUrlError && (ServerUrl != null) && (ServerUrl.Length > 0))
            {
                // The video id is passed as the message id so the reply can be matched to its row.
                SendRequest(new RequestInfo(RequestInfo.RequestType.RemoveVideoFromGroup,
                   ServerUrl, "GET", videoId));
            }
        }

        private void CleanLists()
        {
            if (videoList != null)
            {
                // Clearing in place notifies bound views through the ObservableCollection before
                // the field is nulled; nulling it raises no VideoList notification.
                this.videoList.Clear();
                videoList = null;
            }
        }
    }


    /// <summary>
    /// The target view is fixed at construction, while the id and title stay settable after the
    /// message is created.
    /// </summary>
    public class GroupArgs
    {
        private ViewHandler.Views targetView;

        public GroupArgs(ViewHandler.Views view, string id, string title)
        {
            this.targetView = view;
            GroupId = id;
            GroupTitle = title;
        }

        public ViewHandler.Views TargetView
        {
            get
            {
                return targetView;
            }
        }

        public string GroupId
        {
            get;
            set;
        }

        public string GroupTitle
        {
            get;
            set;
        }
    }
}
