/*
 * Loads three channel lists for the channels screen (featured, most videos and most subscribed)
 * and opens a chosen channel's details view. A VideoSelectedArgs aimed at ChannelsView clears
 * IsReady and sends three requests, but only when NeedUpdate is set. The featured reply then
 * triggers one ChannelInfo request per featured item to fill in badge thumbnails. Each request
 * adds one to SyncCount and each reply or error takes one away, and IsReady turns true whenever a
 * reply or error brings the count to zero. Selecting a channel sends ChannelSelectedArgs for
 * ChannelDetailsView and navigates there.
 */
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Valraria.InfraStructure;
using Valraria.InfraStructure.Utilities;
using Valraria.Model.DataContracts;
using Valraria.Model.DataContracts.Channel;
using Valraria.Model.DataContracts.Channels;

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
    public class ChannelsViewModel : RequestBase
    {
        private const string mostMembersPropertyName = "MostMembers";
        private const string channelsInfoPropertyName = "ChannelsInfo";
        private const string mostVideosPropertyName = "MostVideos";
        private const string isReadyPropertyName = "IsReady";

        /// <summary>
        /// Initializes a new instance of the ChannelsViewModel class.
        /// </summary>
        public ChannelsViewModel()
        {
            // Loading is triggered by VideoSelectedArgs, not ChannelSelectedArgs; only messages
            // whose TargetView is ChannelsView are acted on.
            Messenger.Default.Register<VideoSelectedArgs>(this, OnChannelsSelected);
            createCommands();
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Fields are cleared and nulled directly, bypassing the setters, which ignore null; no
            // PropertyChanged is raised.
            if (channelsInfo != null)
            {
                channelsInfo.Clear();
                channelsInfo = null;
            }
            if (mostVideos != null)
            {
                mostVideos.Clear();
                mostVideos = null;
            }
            if (mostMembers != null)
            {
                mostMembers.Clear();
                mostMembers = null;
            }
        }

        private void OnChannelsSelected(VideoSelectedArgs e)
        {
            if (e.TargetView == ViewHandler.Views.ChannelsView)
            {
                // Nothing is reloaded unless the base class reports NeedUpdate, so existing lists
                // stay as they are.
                if (NeedUpdate == false)
                    return;
                // IsReady goes false before the requests and returns to true once SyncCount drops
                // back to zero in the reply or error handlers.
                IsReady = false;
                getFeaturedChannels();
                getMostVideos();
                getMostMembers();
            }
        }

        #region Relay commands
        public GalaSoft.MvvmLight.Command.RelayCommand<Channel> SelectedChannel { get; private set; }
        public GalaSoft.MvvmLight.Command.RelayCommand<FeaturedItem> SelectedFeaturedChannel { get; private set; }

        private void createCommands()
        {
            SelectedChannel = new RelayCommand<Channel>(msg => openChannelVideo(msg));
            SelectedFeaturedChannel = new RelayCommand<FeaturedItem>(msg => openFeaturedVideo(msg));
        }

        private object openChannelVideo(Channel ch)
        {
            if (ch != null)
            {
                openVideo(ch.ChannelID, ch.Name);
            }
            return null;
        }

        private object openFeaturedVideo(FeaturedItem fe)
        {
            if (fe != null)
            {
                openVideo(fe.Id, fe.Title);
            }
            return null;
        }

        /// <summary>
        /// Shared by both selection commands; a null or empty id does nothing. The message uses the
        /// default flags (own channel and refresh both false), so the details view model reloads
        /// only if the id changed or it reports NeedUpdate.
        /// </summary>
        private void openVideo(string channelId, string channelName)
        {
            if (string.IsNullOrEmpty(channelId))
            {
                return;
            }
            // Sent before navigating, so the details view model already holds the channel when its
            // view is shown.
            Messenger.Default.Send<ChannelSelectedArgs>(new ChannelSelectedArgs(ViewHandler.Views.ChannelDetailsView, channelId, channelName));
            ViewHandler.ChangeView(ViewHandler.Views.ChannelDetailsView, null, NavigationStrategy.ForwardNormal);
        }

        #endregion

        #region Requests to API

        /// <summary>
        /// Request channels from 'Featured' category
        /// </summary>
        private void getFeaturedChannels()
        {
            // This call returns no error flag; an empty URL alone skips the request and leaves
            // SyncCount unchanged.
            string url = ValrariaApi.Activities.Channels.GetFeaturedChannelsUrl();
            if(string.IsNullOrEmpty(url) == false)
            {
                SyncCount += 1;
                SendRequest(new RequestInfo(RequestInfo.RequestType.FeaturedChannels, url, "GET"));
            }
        }

        /// <summary>
        /// Request information about channel by his ID.
        /// </summary>
        private void getChannelInfo(string channelId)
        {
            bool error = false;
            string url = ValrariaApi.Activities.Channels.GetInfoUrl(out error, channelId);
            if (error == false && string.IsNullOrEmpty(url) == false)
            {
                SyncCount += 1;
                // The channel id is passed as the fourth argument and later compared against
                // info.MessageId to find which featured item gets the badge.
                SendRequest(new RequestInfo(RequestInfo.RequestType.ChannelInfo, url, "GET", channelId));
            }
        }

        private void getMostVideos()
        {
            // The most-videos and most-subscribed lists use the same GetAllUrl call with a
            // different sort constant and the same 1 and 30 arguments.
            string url = ValrariaApi.Activities.Channels.GetAllUrl(ValrariaApi.Activities.Channels.MostVideos, null, 1, 30);
            if (string.IsNullOrEmpty(url) == false)
            {
                SyncCount += 1;
                SendRequest(new RequestInfo(RequestInfo.RequestType.ChannelsMostVideos, url, "GET"));
            }
        }

        private void getMostMembers()
        {
            string url = ValrariaApi.Activities.Channels.GetAllUrl(ValrariaApi.Activities.Channels.MostSubscribed, null, 1, 30);
            if (string.IsNullOrEmpty(url) == false)
            {
                SyncCount += 1;
                SendRequest(new RequestInfo(RequestInfo.RequestType.ChannelsMostMembers, url, "GET"));
            }
        }

        #endregion

        private ObservableCollection<Channel> mostMembers;

        public ObservableCollection<Channel> MostMembers
        {
            get
            {
                return mostMembers;
            }
            set
            {
                // Replacement rule shared by all three list properties: null and the current
                // instance are ignored, and the old collection is cleared before the new one is
                // stored and announced.
                if (value != null && value.Equals(mostMembers) == false)
                {
                    if (mostMembers != null)
                    {
                        mostMembers.Clear();
                        mostMembers = null;
                    }
                    mostMembers = value;
                    RaisePropertyChanged(mostMembersPropertyName);
                }
            }
        }

        private ObservableCollection<Channel> mostVideos;

        public ObservableCollection<Channel> MostVideos
        {
            get
            {
                return mostVideos;
            }
            set
            {
                if (value != null && value.Equals(mostVideos) == false)
                {
                    if (mostVideos != null)
                    {
                        mostVideos.Clear();
                        mostVideos = null;
                    }
                    mostVideos = value;
                    RaisePropertyChanged(mostVideosPropertyName);
                }
            }
        }

        private ObservableCollection<FeaturedItem> channelsInfo;

        public ObservableCollection<FeaturedItem> ChannelsInfo
        {
            get
            {
                return channelsInfo;
            }
            set
            {
                if (value != null && value.Equals(channelsInfo) == false)
                {
                    if (channelsInfo != null)
                    {
                        channelsInfo.Clear();
                        channelsInfo = null;
                    }
                    channelsInfo = value;
                    RaisePropertyChanged(channelsInfoPropertyName);
                }
            }
        }

        private bool isReady = false;

        public bool IsReady
        {
            get
            {
                return isReady;
            }
            set
            {
                isReady = value;
                RaisePropertyChanged(isReadyPropertyName);
            }
        }

        protected override void HandleErrorResponse(RequestInfo info)
        {
            // IsReady and base error handling happen only when the failing request was the last
            // one pending; earlier failures are just counted down.
            SyncCount -= 1;
            if (SyncCount == 0)
            {
                IsReady = true;
                base.HandleErrorResponse(info);
            }
        }
        
        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            // IsReady is set from the count alone, before parsing. For example, if the featured
            // reply is the last of the three (count 1 to 0), IsReady turns true, and its four
            // ChannelInfo requests then raise the count to 4 while IsReady stays true.
            SyncCount -= 1;
            if (SyncCount == 0)
            {
                IsReady = true;
            }
            // Any exception from deserializing or updating is caught and ignored, leaving the
            // lists as they were.
            try
            {
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.FeaturedChannels:
                        FeaturedChannels responseChannels = ValrariaJsonConverter.Deserialize<FeaturedChannels>(strResponse);
                        if (responseChannels.Item != null)
                        {
                            ChannelsInfo = new ObservableCollection<FeaturedItem>(responseChannels.Item);
                            foreach (FeaturedItem ch in responseChannels.Item)
                            {
                                // Each featured item gets its own info request. If the featured
                                // reply arrives first (count 3 to 2) and has four items, the count
                                // climbs to 6, and IsReady waits for all of them.
                                getChannelInfo(ch.Id);
                            }
                        }
                        break;
                    case RequestInfo.RequestType.ChannelInfo:
                        ChannelInfo response = ValrariaJsonConverter.Deserialize<ChannelInfo>(strResponse);
                        // Badge updates need the featured list to exist. Every featured item whose
                        // Id matches is updated, and an empty badge URL leaves its BadgeThumbnail
                        // unchanged.
                        if (response.Status == "ok" && response.Channel != null && channelsInfo != null)
                        {
                            foreach (FeaturedItem channel in channelsInfo)
                            {
                                if (channel.Id.Equals(info.MessageId) && string.IsNullOrEmpty(response.Channel.BadGeUrl) == false)
                                {
                                    channel.BadgeThumbnail = response.Channel.BadGeUrl;
                                }
                            }
                        }
                        break;
                    case RequestInfo.RequestType.ChannelsMostVideos:
                        ChannelsData response1 = ValrariaJsonConverter.Deserialize<ChannelsData>(strResponse);
                        // A reply that is not ok or has no channels leaves the previous MostVideos
                        // list in place.
                        if (response1.Status == "ok" && response1.ChannelsInfo.AllChannels != null)
                        {
                            MostVideos = new ObservableCollection<Channel>(response1.ChannelsInfo.AllChannels);
                        }
                        break;
                    case RequestInfo.RequestType.ChannelsMostMembers:
                        ChannelsData response2 = ValrariaJsonConverter.Deserialize<ChannelsData>(strResponse);
                        if (response2.Status == "ok" && response2.ChannelsInfo.AllChannels != null)
                        {
                            MostMembers = new ObservableCollection<Channel>(response2.ChannelsInfo.AllChannels);
                        }
                        break;
                    // Newest-channel and channel-video replies are accepted but not used; they
                    // still count SyncCount down above.
                    case RequestInfo.RequestType.ChannelsNewest:
                        break;
                    case RequestInfo.RequestType.ChannelVideos:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
