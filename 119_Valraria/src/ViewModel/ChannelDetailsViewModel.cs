/*
 * Shows the videos of one selected channel in two lists and lets the user open or remove a video.
 * The lists are the videos in the order the server returns them and a copy sorted by
 * NumberOfPlays. A ChannelSelectedArgs message records the channel id, name and ownership, then
 * getChannelVideos sends one request, and HandleResponse parses the reply into ChannelVideos and
 * MostViewedVideos. The remove command sends a request carrying the video id; a successful reply
 * drops that video from both lists and notifies the collections view. SyncCount, shared with the
 * RequestBase base class, is raised for each request sent here and lowered on each reply or error.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Valraria.Constants;
using Valraria.InfraStructure;
using Valraria.InfraStructure.Utilities;
using Valraria.Model.DataContracts;
using Valraria.Model.DataContracts.Channel;

using ValrariaApi = Valraria.InfraStructure.ValrariaApi;
namespace Valraria.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// Use the <strong>mvvmlight</strong> snippets to add bindings to properties in this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class ChannelDetailsViewModel : RequestBase
    {
        private const string channelTitlePropertyName = "ChannelTitle";
        private const string channelVideosPropertyName = "ChannelVideos";
        private const string mostViewedVideosPropertyName = "MostViewedVideos";
        private const string isOwnChannelPropertyName = "IsOwnChannel";

        /// <summary>
        /// Ownership flag copied from the last accepted ChannelSelectedArgs and stamped onto each
        /// loaded video's IsOwn when the videos reply is parsed.
        /// </summary>
        private bool ownChannel = false;

        /// <summary>
        /// Initializes a new instance of the ChannelDetailsViewModel class.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "No impact in this case.")]
        public ChannelDetailsViewModel()
        {
            // Starts as an empty string rather than null, so ChannelID.Equals in OnChannelSelected
            // can be called before any channel has been chosen.
            ChannelID = string.Empty;
            // Registration happens at construction, so channel selections sent before this
            // instance exists are not received by it.
            Messenger.Default.Register<ChannelSelectedArgs>(this, OnChannelSelected);
            createCommands();
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Empties and releases both video lists after the base cleanup.
            CleanLists(cleanOnly: false);
        }

        public override void Revived()
        {
            base.Revived();
            // A non-zero count means replies were still expected; it is reset to zero before
            // refetching, so the single new request is the only one counted.
            if (SyncCount != 0)
            {
                SyncCount = 0;
                getChannelVideos();
            }
        }

        public override void Activated()
        {
            base.Activated();
            // Unlike Revived, the pending count is kept, so the new request adds one on top of
            // whatever is still outstanding.
            if (SyncCount != 0)
            {
                getChannelVideos();
            }
        }

        /// <summary>
        /// Clears each existing collection first, which raises a reset on the instance the view is
        /// bound to, then nulls the field directly because the property setters ignore null; no
        /// PropertyChanged is raised here.
        /// </summary>
        private void CleanLists(bool cleanOnly = false)
        {
            if (channelVideos != null)
            {
                ChannelVideos.Clear();
                channelVideos = null;
            }
            if (mostViewedVideos != null)
            {
                MostViewedVideos.Clear();
                mostViewedVideos = null;
            }
        }

        private void OnChannelSelected(ChannelSelectedArgs e)
        {
            if (e.TargetView == ViewHandler.Views.ChannelDetailsView)
            {
                if (e.TargetView != ViewHandler.Views.ChannelDetailsView)
                    return;
                // Reloads when a refresh is requested, when the base class reports NeedUpdate, or
                // when the id differs. For example, selecting the channel already shown with
                // refresh false and NeedUpdate false keeps the current lists and title.
                if (e.RefreshNeeded || NeedUpdate || ChannelID.Equals(e.ChannelId) == false)
                {
                    // Old lists are emptied before the request so the previous channel's videos
                    // are not shown while the new ones load.
                    CleanLists(cleanOnly: true);
                    ownChannel = e.OwnChannel;
                    ChannelID = e.ChannelId;
                    // The setter skips a null or empty name, so the previous title stays in that
                    // case.
                    ChannelTitle = e.ChannelName;
                    getChannelVideos();
                }
            }
        }

        #region Bindable properties
        private string _channelId;
        public string ChannelID
        {
            get
            {
                return _channelId;
            }
            set
            {
                _channelId = value;
                RaisePropertyChanged("ChannelID");
            }
        }

        private string channelTitle = string.Empty;
        public string ChannelTitle
        {
            get
            {
                return channelTitle;
            }
            set
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    channelTitle = value;
                    RaisePropertyChanged(channelTitlePropertyName);
                }
            }
        }

        private ObservableCollection<ChannelVideoItem> channelVideos;
        public ObservableCollection<ChannelVideoItem> ChannelVideos
        {
            get
            {
                return channelVideos;
            }
            set
            {
                // Only a non-null, different instance replaces the list; ObservableCollection does
                // not override Equals, so this is a reference check. The old collection is cleared
                // before the swap.
                if (value != null && value.Equals(channelVideos) == false)
                {
                    if (channelVideos != null)
                    {
                        ChannelVideos.Clear();
                        channelVideos = null;
                    }
                    channelVideos = value;
                    RaisePropertyChanged(channelVideosPropertyName);
                }
            }
        }

        private ObservableCollection<ChannelVideoItem> mostViewedVideos;
        public ObservableCollection<ChannelVideoItem> MostViewedVideos
        {
            get
            {
                return mostViewedVideos;
            }
            set
            {
                // Same replacement rule as ChannelVideos: null and the current instance are
                // ignored, and the old list is cleared first.
                if (value != null && value.Equals(mostViewedVideos) == false)
                {
                    if (mostViewedVideos != null)
                    {
                        MostViewedVideos.Clear();
                        mostViewedVideos = null;
                    }
                    mostViewedVideos = value;
                    RaisePropertyChanged(mostViewedVideosPropertyName);
                }
            }
        }
        #endregion

        #region Relay commands
        public GalaSoft.MvvmLight.Command.RelayCommand<ChannelVideoItem> RemoveVideoFromChannel { get; private set; }
        public GalaSoft.MvvmLight.Command.RelayCommand<ChannelVideoItem> OpenSelectedVideo { get; private set; }

        private void createCommands()
        {
            RemoveVideoFromChannel = new GalaSoft.MvvmLight.Command.RelayCommand<ChannelVideoItem>(msg => removeVideo(msg));
            OpenSelectedVideo = new GalaSoft.MvvmLight.Command.RelayCommand<ChannelVideoItem>(msg => openVideo(msg));
        }

        private object removeVideo(ChannelVideoItem msg)
        {
            if (msg != null)
            {
                // The video id travels as a string; the reply handler matches it against each
                // item's VideoId text.
                removeVideoFromChannel(ChannelID, msg.VideoId.ToString());
            }
            return null;
        }
        private object openVideo(ChannelVideoItem msg)
        {
            if (msg != null)
            {
                // The selection message goes out before the view change, so its listeners already
                // hold the video id when navigation happens.
                Messenger.Default.Send<VideoSelectedArgs>(new VideoSelectedArgs(msg.VideoId.ToString(), ViewHandler.Views.VideoDetailsView));
                ViewHandler.ChangeView(ViewHandler.Views.VideoDetailsView, null, NavigationStrategy.ForwardNormal);
            }
            return null;
        }
        #endregion
        
        protected override void HandleErrorResponse(RequestInfo info)
        {
            // Each failed request is counted down, and base error handling runs only when this was
            // the last one pending. For example, with two requests outstanding, a first failure
            // leaves 1 and is not reported.
            SyncCount -= 1;

            if (SyncCount == 0)
            {
                base.HandleErrorResponse(info);
            }
        }

        #region Result handling
        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            // Counted down before parsing, so every reply balances the counter even if parsing
            // throws into the catch below.
            SyncCount -= 1;
            // Any exception from deserializing or updating the lists is caught and ignored,
            // leaving the lists as they were at that point.
            try
            {
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.RemoveVideoFromChannel:
                        EmptyResponse removeResponse = ValrariaJsonConverter.Deserialize<EmptyResponse>(strResponse);
                        if (removeResponse.Status == "ok")
                        {
                            // info.MessageId is compared with each item's VideoId text;
                            // removeVideoFromChannel supplies the video id when building this
                            // request.
                            if (string.IsNullOrEmpty(info.MessageId) == false && channelVideos != null)
                            {
                                for (int i = 0; i < channelVideos.Count; i++)
                                {
                                    if (channelVideos[i].VideoId.ToString().Equals(info.MessageId))
                                    {
                                        ChannelVideos.RemoveAt(i);
                                        break;
                                    }
                                }
                                // MostViewedVideos is a separate collection holding the same item
                                // objects, so the video is removed from it as well; only the first
                                // match in each list is removed.
                                for (int j = 0; mostViewedVideos != null && j < mostViewedVideos.Count; j++)
                                {
                                    if (mostViewedVideos[j].VideoId.ToString().Equals(info.MessageId))
                                    {
                                        MostViewedVideos.RemoveAt(j);
                                        break;
                                    }
                                }
                                // After a successful removal, sends a CollectionArgs for the
                                // Channels collection to listeners of CollectionsView.
                                Messenger.Default.Send<CollectionArgs>(new CollectionArgs(ViewHandler.Views.CollectionsView, null, CollectionArgs.CollectionIds.Channels, true));
                            }
                        }
                        else
                        {
                            ErrorMessages.ShowNote(Resources.Localization.AppResources.ERROR_REMOVE_VIDEO_CAPTION, Resources.Localization.AppResources.ERROR_REMOVE_VIDEO);
                        }
                        break;
                    case RequestInfo.RequestType.ChannelVideos:
                        ChannelVideos response = ValrariaJsonConverter.Deserialize<ChannelVideos>(strResponse);
                        // An ok reply with no items installs empty collections instead of null,
                        // since the setters ignore null and the view needs a PropertyChanged to
                        // pick up new lists.
                        if (response.Status == "ok" && response.VideosInfo.VideoItems == null)
                        {
                            ChannelVideos = new ObservableCollection<ChannelVideoItem>();
                            MostViewedVideos = new ObservableCollection<ChannelVideoItem>();
                        }
                        if (response.Status == "ok" && response.VideosInfo.VideoItems != null)
                        {
                            foreach (ChannelVideoItem video in response.VideosInfo.VideoItems)
                            {
                                // Videos without a thumbnail list keep whatever SelectedThUrl they
                                // were deserialized with.
                                if (video.VideoThumbnails.Thumbnails != null)
                                {
                                    video.SelectedThUrl = getThumbnailInList(ThumbnailSize.Small, video.VideoThumbnails.Thumbnails, ThumbnailOrientation.Landscape);
                                }
                                video.IsOwn = ownChannel;
                            }
                            // Both lists are built from the same item list, so they are distinct
                            // collections sharing the same ChannelVideoItem objects.
                            ChannelVideos = new ObservableCollection<ChannelVideoItem>(response.VideosInfo.VideoItems);
                            MostViewedVideos = new ObservableCollection<ChannelVideoItem>(response.VideosInfo.VideoItems);
                            // Reassigns a copy sorted by play count, and the setter clears the
                            // unsorted one. For example, plays 5, 20, 12 become 20, 12, 5, and
                            // ties keep server order because OrderByDescending is stable.
                            MostViewedVideos = new ObservableCollection<ChannelVideoItem>(MostViewedVideos.OrderByDescending(n => n.NumberOfPlays));
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Requests to API
        private void getChannelVideos()
        {
            bool error = false;
            string url = "";
            url = ValrariaApi.Activities.Channels.GetVideosUrl(out error, ChannelID, true, 1, 30);
            // SyncCount is raised only when a request is actually sent, keeping it in step with
            // the replies that lower it.
            if (error == false && string.IsNullOrEmpty(url) == false)
            {
                SyncCount += 1;
                SendRequest(new RequestInfo(RequestInfo.RequestType.ChannelVideos, url, "GET"));
            }
        }

        private void removeVideoFromChannel(string channelId, string videoId)
        {
            bool error = false;
            string url = ValrariaApi.Activities.Channels.RemoveVideoFromChannel(out error, channelId, videoId);
            if (error == false && string.IsNullOrEmpty(url) == false)
            {
                SyncCount += 1;
                // The video id is passed as the fourth argument so the reply handler can find
                // which item to remove.
                SendRequest(new RequestInfo(RequestInfo.RequestType.RemoveVideoFromChannel, url, "GET", videoId));
            }
        }
        #endregion
    }
}
