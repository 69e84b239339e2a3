namespace Valraria.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;

    using Valraria.Constants;
    using Valraria.Converters;
    using Valraria.InfraStructure.Utilities;
    using Valraria.InfraStructure.Utilities.Settings;
    using Valraria.InfraStructure.ValrariaApi.Activities;
    using Valraria.Model.DataContracts;
    using Valraria.Model.DataContracts.Albums;
    using Valraria.Model.DataContracts.Channels;
    using Valraria.Model.DataContracts.Groups;
    using Valraria.Resources.Localization;

    /// <summary>
    /// The collections view model.
    /// </summary>
    public class CollectionsViewModel : RequestBase
    {
        /// <summary>
        /// The my albums property name.
        /// </summary>
        private const string myAlbumsPropertyName = "MyAlbums";

        /// <summary>
        /// The my channels property name.
        /// </summary>
        private const string myChannelsPropertyName = "MyChannels";

        /// <summary>
        /// The my groups property name.
        /// </summary>
        private const string myGroupsPropertyName = "MyGroups";

        /// <summary>
        /// The my groups default count.
        /// </summary>
        private const int myGroupsDefaultCount = 30; ////MagicNumber

        /// <summary>
        /// The my albums.
        /// </summary>
        private ObservableCollection<Album> myAlbums;

        /// <summary>
        /// The my channels.
        /// </summary>
        private ObservableCollection<Channel> myChannels;

        /// <summary>
        /// The my groups.
        /// </summary>
        private ObservableCollection<GroupItem> myGroups;

        /// <summary>
        /// The last used view.
        /// </summary>
        private ViewHandler.Views lastUsedView;

        /// <summary>
        /// The add item request count.
        /// </summary>
        private int addItemRequestCount;

        /// <summary>
        /// The add video failed.
        /// </summary>
        private bool addVideoFailed;

        /// <summary>
        /// The video iD.
        /// </summary>
        private string videoID = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionsViewModel"/> class.
        /// </summary>
        public CollectionsViewModel()
        {     
            ////  Register to refresh collections
            Messenger.Default.Register<CollectionArgs>(this, (e) => this.loadCollections(e));  
            this.createCommands();
        }

        /// <summary>
        /// Gets or sets the albums.
        /// </summary>
        public ObservableCollection<Album> MyAlbums
        {
            get
            {
                return this.myAlbums;
            }

            set
            {
                // A null value is ignored, so these setters can never clear the list; CleanLists
                // sets the fields directly for that.
                if (value != null)
                {
                    // When a different collection arrives, the old one is emptied first so that
                    // anything still holding it shows no stale items.
                    if (!value.Equals(this.myAlbums))
                    {
                        if (this.myAlbums != null)
                        {
                            this.myAlbums.Clear();
                        }

                        this.myAlbums = value;
                        this.RaisePropertyChanged(myAlbumsPropertyName);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the groups.
        /// </summary>
        public ObservableCollection<GroupItem> MyGroups
        {
            get
            {
                return this.myGroups;
            }

            set
            {
                if (value != null)
                {
                    if (!value.Equals(this.myGroups))
                    {
                        if (this.myGroups != null)
                        {
                            this.myGroups.Clear();
                        }

                        this.myGroups = value;
                        this.RaisePropertyChanged(myGroupsPropertyName);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the my channels.
        /// </summary>
        public ObservableCollection<Channel> MyChannels
        {
            get
            {
                return this.myChannels;
            }

            set
            {
                if (value != null)
                {
                    if (!value.Equals(this.myChannels))
                    {
                        if (this.myChannels != null)
                        {
                            this.myChannels.Clear();
                        }

                        this.myChannels = value;
                        this.RaisePropertyChanged(myChannelsPropertyName);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the selected album command.
        /// </summary>
        public RelayCommand<Album> SelectedAlbum { get; private set; }

        /// <summary>
        /// Gets the selected group command.
        /// </summary>
        public RelayCommand<GroupItem> SelectedGroup { get; private set; }

        /// <summary>
        /// Gets the selected channel command.
        /// </summary>
        public RelayCommand<Channel> SelectedChannel { get; private set; }

        /// <summary>
        /// Gets the add video to album command.
        /// </summary>
        public RelayCommand<Album> AddVideoToAlbum { get; private set; }

        /// <summary>
        /// Gets the add video to group command.
        /// </summary>
        public RelayCommand<GroupItem> AddVideoToGroup { get; private set; }

        /// <summary>
        /// Gets the add video to channel command.
        /// </summary>
        public RelayCommand<Channel> AddVideoToChannel { get; private set; }

        /// <summary>
        /// Gets the add video to collections command.
        /// </summary>
        public RelayCommand AddVideoToCollections { get; private set; }

        /// <summary>
        /// Gets the add video canceled command.
        /// </summary>
        public RelayCommand AddVideoCanceled { get; private set; }

        /// <summary>
        /// Unregisters this instance from the Messenger class and cleans the lists.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            // Lists are cleared after the base cleanup has unregistered the messenger, so no load
            // can refill them in between.
            this.CleanLists();
        }

        /// <summary>
        /// Creates commands.
        /// </summary>
        private void createCommands()
        {
            this.SelectedAlbum = new RelayCommand<Album>(msg => this.albumSelected(msg));
            this.SelectedGroup = new RelayCommand<GroupItem>(msg => this.groupSelected(msg));
            this.SelectedChannel = new RelayCommand<Channel>(msg => this.channelSelected(msg));
            this.AddVideoToAlbum = new RelayCommand<Album>(msg => this.addVideoToAlbum(msg));
            this.AddVideoToGroup = new RelayCommand<GroupItem>(msg => this.addVideoToGroup(msg));
            this.AddVideoToChannel = new RelayCommand<Channel>(msg => this.addVideoToChannel(msg));
            this.AddVideoToCollections = new RelayCommand(this.addVideoToCollections);
            this.AddVideoCanceled = new RelayCommand(this.addVideoCanceled);
        }

        /// <summary>
        /// Command for album take.
        /// </summary>
        /// <param name="msg">The album object to use.</param>
        /// <returns>The <see cref="object"/>.</returns>
        private object albumSelected(Album msg)
        {
            if (msg != null)
            {
                // The message goes out before navigation so the album view has its id and title
                // when it opens; the group and channel handlers below follow the same order.
                Messenger.Default.Send(new AlbumArgs(ViewHandler.Views.AlbumView, msg.AlbumId, msg.Title));
                ViewHandler.ChangeView(ViewHandler.Views.AlbumView, navigationStrategy: NavigationStrategy.ForwardNormal);
            }

            return null;
        }

        /// <summary>
        /// Command for group chosen.
        /// </summary>
        /// <param name="msg">The group used.</param>
        /// <returns>The <see cref="object" />.</returns>
        private object groupSelected(GroupItem msg)
        {
            if (msg != null)
            {
                Messenger.Default.Send(new GroupArgs(ViewHandler.Views.GroupDetailsView, msg.Id, msg.Name));
                ViewHandler.ChangeView(ViewHandler.Views.GroupDetailsView, navigationStrategy:  NavigationStrategy.ForwardNormal);
            }

            return null;
        }

        /// <summary>
        /// Command for channel selection.
        /// </summary>
        /// <param name="msg">The channel.</param>
        /// <returns>The <see cref="object" />.</returns>
        private object channelSelected(Channel msg)
        {
            if (msg != null)
            {
                // The two true flags are passed through as given; their meaning belongs to
                // ChannelSelectedArgs.
                Messenger.Default.Send(new ChannelSelectedArgs(ViewHandler.Views.ChannelDetailsView, msg.ChannelID, msg.Name, true, true));
                ViewHandler.ChangeView(ViewHandler.Views.ChannelDetailsView, navigationStrategy: NavigationStrategy.ForwardNormal);
            }

            return null;
        }

        /// <summary>
        /// Command for toggling the add to collection status of a certain album.
        /// </summary>
        /// <param name="msg">The album.</param>
        /// <returns>The <see cref="object" />.</returns>
        private object addVideoToAlbum(Album msg)
        {
            if (msg == null)
            {
                return null;
            }

            // Toggles the album's selection for the batch add; no request is sent until
            // addVideoToCollections runs.
            if (msg.IsSelected)
            {
                msg.IsSelected = false;
            }
            else
            {
                msg.IsSelected = true;
            }

            return null;
        }

        /// <summary>
        /// Command for toggling the add to collection status of a certain goup.
        /// </summary>
        /// <param name="msg">The <see cref="GroupItem"/>.</param>
        /// <returns>The <see cref="object" />.</returns>
        private object addVideoToGroup(GroupItem msg)
        {
            if (msg == null)
            {
                return null;
            }

            if (msg.IsSelected)
            {
                msg.IsSelected = false;
            }
            else
            {
                msg.IsSelected = true;
            }

            return null;
        }

        /// <summary>
        /// Command for toggling the add to collection status of a certain channel.
        /// </summary>
        /// <param name="msg">The channel.</param>
        /// <returns>The <see cref="object" />.</returns>
        private object addVideoToChannel(Channel msg)
        {
            if (msg == null)
            {
                return null;
            }

            if (msg.IsSelected)
            {
                msg.IsSelected = false;
            }
            else
            {
                msg.IsSelected = true;
            }

            return null;
        }

        /// <summary>
        /// Command to finally add videos to all selected collections.
        /// </summary>
        private void addVideoToCollections()
        {
            // Every selected item with a non-empty id sends one request and raises
            // addItemRequestCount. With nothing selected no request goes out, the count stays at
            // zero and checkError never runs, so the page stays open.
            try
            {
                if (this.MyAlbums != null)
                {
                    foreach (var album in this.MyAlbums)
                    {
                        if (album.IsSelected && !string.IsNullOrEmpty(album.AlbumId))
                        {
                            // Uses the video id stored by the last createRequests that carried
                            // one; an empty id is still passed on to the URL builder.
                            this.addVideoToAlbum(album.AlbumId, this.videoID);
                        }
                    }
                }

                if (this.MyGroups != null)
                {
                    foreach (var group in this.MyGroups)
                    {
                        if (group.IsSelected && !string.IsNullOrEmpty(group.Id))
                        {
                            this.addVideoToGroup(group.Id, this.videoID);
                        }
                    }
                }

                if (this.MyChannels != null)
                {
                    foreach (var channel in this.MyChannels)
                    {
                        if (channel.IsSelected && !string.IsNullOrEmpty(channel.ChannelID))
                        {
                            this.addVideoToChannel(channel.ChannelID, this.videoID);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Command when adding a video to collections is canceled.
        /// </summary>
        private void addVideoCanceled()
        {
            // Navigates back first, then zeroes the counter; responses still in flight then find
            // no pending batch and are ignored by checkError.
            ViewHandler.GoBack();
            this.addItemRequestCount = 0;
            try
            {
                if (this.MyAlbums != null)
                {
                    foreach (var album in this.MyAlbums)
                    {
                        album.IsSelected = false;
                    }
                }

                if (this.MyGroups != null)
                {
                    foreach (var group in this.MyGroups)
                    {
                        group.IsSelected = false;
                    }
                }

                if (this.MyChannels != null)
                {
                    foreach (var channel in this.MyChannels)
                    {
                        channel.IsSelected = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fires when user was switched and updates these lists.
        /// </summary>
        /// <param name="message">the id of the new user.</param>
        public override void OnUserChanged(string message)
        {
            // A user change empties all three lists and resets the last update time, so the next
            // load message fetches the new user's collections.
            base.OnUserChanged(message);
            this.CleanLists();
            this.ResetLastUpdate();
        }
        
        /// <summary>
        /// Handles web responses.
        /// </summary>
        /// <param name="strResponse">Json response string.</param>
        /// <param name="info">Additional RequestInfo.</param>
        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            try
            {
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.AlbumsGetAll:
                        this.HandleGetAllResponse(strResponse);
                        break;
                    case RequestInfo.RequestType.ChannelsNewest:
                        this.HandleChannelsNewestResponse(strResponse);
                        break;
                    case RequestInfo.RequestType.GroupsGetNewest:
                        this.HandleGroupsGetNewestResponse(strResponse);
                        break;
                    case RequestInfo.RequestType.AddVideoToAlbum:
                        this.HandleAddToAlbumResponse(strResponse);
                        break;
                    case RequestInfo.RequestType.AddVideoToChannel:
                        this.HandleAddToChannelResponse(strResponse);
                        break;
                    case RequestInfo.RequestType.AddVideoToGroup:
                        this.HandleAddToGroupResponse(strResponse);
                        break;
                }  
            }
            catch (Exception)
            {
                if (info.MessageType == RequestInfo.RequestType.AddVideoToAlbum
                    || info.MessageType == RequestInfo.RequestType.AddVideoToChannel
                    || info.MessageType == RequestInfo.RequestType.AddVideoToGroup)
                {
                    this.addVideoFailed = true;
                    this.checkError();
                }
            }
        }

        /// <summary>
        /// Handles the response called for adding a video to a group.
        /// </summary>
        /// <param name="strResponse">Json response string.</param>
        private void HandleAddToGroupResponse(string strResponse)
        {
            // Any status other than "ok" marks the whole batch as failed; one error notice then
            // covers every add in the batch.
            EmptyResponse response = ValrariaJsonConverter.Deserialize<EmptyResponse>(strResponse);
            if (response.Status != "ok")
            {
                this.addVideoFailed = true;
            }

            // Runs for every add response, success or not, so the count reaches zero once the last
            // one is back; a response that throws before this line leaves the count stuck above
            // zero.
            this.checkError();
        }

        /// <summary>
        /// Handles the response called for adding a video to a channel.
        /// </summary>
        /// <param name="strResponse">Json response string.</param>
        private void HandleAddToChannelResponse(string strResponse)
        {
            EmptyResponse response = ValrariaJsonConverter.Deserialize<EmptyResponse>(strResponse);
            if (response.Status != "ok")
            {
                this.addVideoFailed = true; 
            }

            this.checkError();
        }

        /// <summary>
        /// Handles the response called for adding a video to an album.
        /// </summary>
        /// <param name="strResponse">Json response string.</param>
        private void HandleAddToAlbumResponse(string strResponse)
        {
            EmptyResponse response = ValrariaJsonConverter.Deserialize<EmptyResponse>(strResponse);
            if (response.Status != "ok")
            {
                this.addVideoFailed = true;
            }

            this.checkError();
        }

        /// <summary>
        /// Handles the response called for receiving all groups.
        /// </summary>
        /// <param name="strResponse">Json response string.</param>
        private void HandleGroupsGetNewestResponse(string strResponse)
        {
            AllGroups allGroups = ValrariaJsonConverter.Deserialize<AllGroups>(strResponse);
            // An "ok" response without groups still replaces the list with an empty one, so groups
            // from before do not linger.
            if (allGroups.Status == "ok" && allGroups.GroupsInfo.Group == null)
            {
                this.MyGroups = new ObservableCollection<GroupItem>();
            }

            if (allGroups.Status == "ok" && allGroups.GroupsInfo.Group != null)
            {
                foreach (var group in allGroups.GroupsInfo.Group)
                {
                    // Only the Portrait list is checked; a missing Creator or Portraits throws and
                    // the whole response is dropped silently.
                    if (group.Creator.Portraits.Portrait != null)
                    {
                        group.SelectedPortraitUrl = this.getThumbnailInList(ThumbnailSize.Medium, group.Creator.Portraits.Portrait, ThumbnailOrientation.Portrait);
                    }
                }

                this.MyGroups = new ObservableCollection<GroupItem>(allGroups.GroupsInfo.Group);
            }
        }

        /// <summary>
        /// Handles the response called for the newest channels.
        /// </summary>
        /// <param name="strResponse">Json response string.</param>
        private void HandleChannelsNewestResponse(string strResponse)
        {
            ChannelsData response = ValrariaJsonConverter.Deserialize<ChannelsData>(strResponse);
            if (response.Status == "ok" && response.ChannelsInfo.AllChannels == null)
            {
                this.MyChannels = new ObservableCollection<Channel>();
            }

            if (response.Status == "ok" && response.ChannelsInfo.AllChannels != null)
            {
                foreach (var channel in response.ChannelsInfo.AllChannels)
                {
                    if (channel.CreatorDetails.Portraits.Portrait != null)
                    {
                        channel.SelectedPortraitUrl = this.getThumbnailInList(ThumbnailSize.Medium, channel.CreatorDetails.Portraits.Portrait, ThumbnailOrientation.Portrait);
                    }
                }

                this.MyChannels = new ObservableCollection<Channel>(response.ChannelsInfo.AllChannels);
            }
        }

        /// <summary>
        /// Handles the response called for getting all albums.
        /// </summary>
        /// <param name="strResponse">Json response string.</param>
        private void HandleGetAllResponse(string strResponse)
        {
            GetAll allAlbums = ValrariaJsonConverter.Deserialize<GetAll>(strResponse);
            if (allAlbums.Status == "ok" && allAlbums.Albums.AlbumList == null)
            {
                this.MyAlbums = new ObservableCollection<Album>();
            }

            if (allAlbums.Status == "ok" && allAlbums.Albums.AlbumList != null)
            {
                foreach (var album in allAlbums.Albums.AlbumList)
                {
                    // Albums without thumbnail data keep whatever SelectedThUrl they came with.
                    if (album.AlbumThumbnailInfo != null && album.AlbumThumbnailInfo.AlbumThumbNails != null)
                    {
                        album.AlbumThumbnailInfo.SelectedThUrl = this.getThumbnailInList(ThumbnailSize.Small, album.AlbumThumbnailInfo.AlbumThumbNails.ThumbnailList, ThumbnailOrientation.Landscape);
                    }
                    
                    if (!string.IsNullOrEmpty(album.CreatedOn))
                    {
                        // DateGap is left unset when CreatedOn is empty or the day count cannot be
                        // worked out.
                        var gap = DatesDifference.CalcDays(album.CreatedOn);
                        if (gap.HasValue)
                        {
                            // The day count is converted as text, e.g. a gap of 3 becomes "3"
                            // before DayConverter formats it.
                            album.DateGap = DayConverter.Convert(gap.ToString());
                        }
                    }
                }

                this.MyAlbums = new ObservableCollection<Album>(allAlbums.Albums.AlbumList);    
            }            
        }

        /// <summary>
        /// requests the add video command for a certain album.
        /// </summary>
        /// <param name="albumId">the album id.</param>
        /// <param name="videoId">the video id.</param>
        private void addVideoToAlbum(string albumId, string videoId)
        {
            bool urlIllegal;
            string request = AlbumMethods.AddVideoToAlbum(out urlIllegal, albumId, videoId);
            // Both an illegal url and an empty one skip the request without raising the count, so
            // checkError only waits for requests that were actually sent.
            if (!urlIllegal && !string.IsNullOrEmpty(request))
            {
                this.addItemRequestCount++;
                this.SendRequest(new RequestInfo(RequestInfo.RequestType.AddVideoToAlbum, request, "GET", null));
            }
        }

        /// <summary>
        /// requests the add video command for a certain channel.
        /// </summary>
        /// <param name="channelId">the channel id.</param>
        /// <param name="videoId">the video id.</param>
        private void addVideoToChannel(string channelId, string videoId)
        {
            bool urlIllegal;
            string request = Channels.AddVideoToChannel(out urlIllegal, channelId, videoId);
            if (!urlIllegal && !string.IsNullOrEmpty(request))
            {
                this.addItemRequestCount++;
                this.SendRequest(new RequestInfo(RequestInfo.RequestType.AddVideoToChannel, request, "GET", null));
            }
        }

        /// <summary>
        /// requests the add video command for a certain group.
        /// </summary>
        /// <param name="groupId">the group id.</param>
        /// <param name="videoId">the video id.</param>
        private void addVideoToGroup(string groupId, string videoId)
        {
            bool urlIllegal;
            string request = Groups.AddVideoToGroup(out urlIllegal, groupId, videoId);
            if (!urlIllegal && !string.IsNullOrEmpty(request))
            {
                this.addItemRequestCount++;
                this.SendRequest(new RequestInfo(RequestInfo.RequestType.AddVideoToGroup, request, "GET", null));
            }
        }

        /// <summary>
        /// Loads the collections.
        /// </summary>
        /// <param name="e">The event arg.</param>
        private void loadCollections(CollectionArgs e)
        {
            if (e.TargetView != ViewHandler.Views.CollectionsView && e.TargetView != ViewHandler.Views.AddVideoView)
            {
                return;
            }

            if (e.RefreshNeeded)
            {
                this.createRequests(e);
            }
            else
            {
                // Without a forced refresh, data is reloaded only when the target view changes or
                // NeedUpdate says the data is stale; returning to the same view otherwise keeps
                // the loaded lists.
                if (e.TargetView != this.lastUsedView || NeedUpdate)
                {
                    this.createRequests(e);
                }
            }
        }

        /// <summary>
        /// Initializes the need to refresh requests.
        /// </summary>
        /// <param name="e">The event arg.</param>
        private void createRequests(CollectionArgs e)
        {
            // Recorded before any request so the next message for the same view counts as already
            // loaded.
            this.lastUsedView = e.TargetView;
            // A message without a video id keeps the earlier one, so the refresh from checkError,
            // which passes null, keeps the id.
            if (!string.IsNullOrEmpty(e.VideoId))
            {
                this.videoID = e.VideoId;   
            }

            if (e.Update == CollectionArgs.CollectionIds.Albums)
            {
                this.getAlbums();
            }
            else if (e.Update == CollectionArgs.CollectionIds.Channels)
            {
                this.getChannels();
            }
            else if (e.Update == CollectionArgs.CollectionIds.Groups)
            {
                this.getGroups();
            }
            else
            {
                this.getAlbums();
                this.getChannels();
                this.getGroups();
            }
        }

        /// <summary>
        /// Requests all albums of the current user.
        /// </summary>
        private void getAlbums()
        {
            bool urlIllegal;

            // Requests page 1 sorted by "newest"; the two other loads use the same paging.
            var request = AlbumMethods.GetAll(out urlIllegal, UserSettings.Instance.UserId, "newest", 1, myGroupsDefaultCount);
            if (!urlIllegal && !string.IsNullOrEmpty(request))
            {
                this.SendRequest(new RequestInfo(RequestInfo.RequestType.AlbumsGetAll, request, "GET", null));
            }
        }

        /// <summary>
        /// Requests the current user's channels.
        /// </summary>
        private void getChannels()
        {
            string request = Channels.GetAllUrl("newest", UserSettings.Instance.UserId, 1, myGroupsDefaultCount);
            if (!string.IsNullOrEmpty(request))
            {
                this.SendRequest(new RequestInfo(RequestInfo.RequestType.ChannelsNewest, request, "GET", null));
            }
        }

        /// <summary>
        /// Requests the current users's groups.
        /// </summary>
        private void getGroups()
        {
            string request = Groups.GetAllGroupsUrl(1, myGroupsDefaultCount, "newest", UserSettings.Instance.UserId);
            if (!string.IsNullOrEmpty(request))
            {
                this.SendRequest(new RequestInfo(RequestInfo.RequestType.GroupsGetNewest, request, "GET", null));
            }
        }

        /// <summary>
        /// Cleans the lists.
        /// </summary>
        private void CleanLists()
        {
            // The backing fields are tested and then cleared through the properties; the setters
            // ignore null, so the fields are set to null directly.
            if (this.myAlbums != null)
            {
                this.MyAlbums.Clear();
                this.myAlbums = null;
            }

            if (this.myChannels != null)
            {
                this.MyChannels.Clear();
                this.myChannels = null;
            }

            if (this.myGroups != null)
            {
                this.MyGroups.Clear();
                this.myGroups = null;
            }
        }

        /// <summary>
        /// Checks the amount of responses and then ends the adding proccess by going back, refreshing
        /// if an error occured and showing the error when it was the final request.
        /// </summary>
        private void checkError()
        {
            // Each response of a pending batch takes one from the count. Only when it reaches exactly zero is the
            // batch complete: the error is shown once, the flag is reset for the next batch, every
            // list is reloaded with a forced refresh, and the page goes back.
            if (this.addItemRequestCount <= 0)
            {
                return;
            }

            this.addItemRequestCount--;
            if (this.addItemRequestCount == 0)
            {
                if (this.addVideoFailed)
                {
                    this.showErrorNote(AppResources.ERROR_ADD_VIDEO_CAPTION, AppResources.ERROR_ADD_VIDEO);
                    this.addVideoFailed = false;
                }

                // A forced refresh for all collections on the add-video view, so selections and
                // contents come back from the server after the adds.
                this.createRequests(new CollectionArgs(ViewHandler.Views.AddVideoView, null, CollectionArgs.CollectionIds.All, true));
                ViewHandler.GoBack();
            }
        }

        /// <summary>
        /// Shows an error notification.
        /// </summary>
        /// <param name="caption">The caption of the error note.</param>
        /// <param name="msg">Error message to use.</param>
        private void showErrorNote(string caption, string msg)
        {
            ErrorMessages.ShowNote(caption, msg);
        }
    }

    /// <summary>
    /// Mesenger message for collections.
    /// </summary>
    public class CollectionArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionArgs"/> class.
        /// </summary>
        /// <param name="view">the target view.</param>
        /// <param name="videoId">a video id if needed.</param>
        /// <param name="update">the collections to update.</param>
        /// <param name="needRefresh">Whether the information needs to be refreshed.</param>
        public CollectionArgs(ViewHandler.Views view, string videoId = null, CollectionIds update = CollectionIds.All, bool needRefresh = false)
        {
            this.TargetView = view;
            this.VideoId = videoId;
            this.Update = update;
            this.RefreshNeeded = needRefresh;
        }

        /// <summary>
        /// the ids that clarify the update.
        /// </summary>
        public enum CollectionIds
        {
            /// <summary>
            /// Used to update albums.
            /// </summary>
            Albums,

            /// <summary>
            /// Used to update channels.
            /// </summary>
            Channels,

            /// <summary>
            /// Used to update groups.
            /// </summary>
            Groups,

            /// <summary>
            /// Used to update all.
            /// </summary>
            All
        }

        /// <summary>
        /// Gets or sets the target view.
        /// </summary>
        public ViewHandler.Views TargetView { get; set; }

        /// <summary>
        /// Gets or sets the video id.
        /// </summary>
        public string VideoId { get; set; }

        /// <summary>
        /// Gets or sets the flag.
        /// </summary>
        public CollectionIds Update { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the information needs to be refreshed.
        /// </summary>
        public bool RefreshNeeded { get; set; }
    }
}
