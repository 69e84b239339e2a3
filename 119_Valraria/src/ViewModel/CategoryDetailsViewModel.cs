namespace Valraria.ViewModel
{
    #region Using directives

    using System;
    using System.Collections.ObjectModel;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;

    using Valraria.Constants;
    using Valraria.InfraStructure;
    using Valraria.InfraStructure.Utilities;
    using Valraria.InfraStructure.ValrariaApi.Activities;
    using Valraria.Model.DataContracts;
    using Valraria.Model.DataContracts.Categories;

    #endregion

    /// <summary>
    /// View model used for Category Details page
    /// </summary>
    public class CategoryDetailsViewModel : RequestBase
    {
        #region Constants

        /// <summary>
        /// The property name for the category title
        /// </summary>
        private const string categoryTitlePropertyName = "CategoryTitle";

        /// <summary>
        /// The property name for the category video items collection
        /// </summary>
        private const string categoryVideoItemsPropertyName = "CategoryVideoItems";

        /// <summary>
        /// The property name for the category channel items collection
        /// </summary>
        private const string categoryChannelItemsPropertyName = "CategoryChannelItems";

        #endregion

        #region Fields

        /// <summary>
        /// The category's title
        /// </summary>
        private string categoryTitle = string.Empty;

        /// <summary>
        /// The categories' video collection
        /// </summary>
        private ObservableCollection<CategoryVideoItem> categoryVideoItems;

        /// <summary>
        /// The categories' channel collection
        /// </summary>
        private ObservableCollection<ChannelItem> categoryChannelItems;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the View model for the Category Details page class.
        /// </summary>
        public CategoryDetailsViewModel()
        {
            this.CategoryID = string.Empty;
            // CategoryID starts empty, so the Equals check in OnCategorySelected never meets a
            // null field.
            Messenger.Default.Register<SelectedCategoryArgs>(this, this.OnCategorySelected);

            this.createCommands();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Cleans the content and clears the View model's properties
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            this.CleanLists();
        }

        /// <summary>
        /// Category Details Revived
        /// </summary>
        public override void Revived()
        {
            base.Revived();
            
            // A non-zero count on revival means requests were still outstanding when the page was
            // suspended; the count is reset and both lists are requested again.
            if (this.syncCount != 0)
            {
                this.syncCount = 0;

                this.getCategoryData();
            }
        }

        /// <summary>
        /// Category Details Activated
        /// </summary>
        public override void Activated()
        {
            base.Activated();
            
            // Unlike Revived, the count is not reset here, so each request sent adds to the
            // outstanding ones.
            if (this.syncCount != 0)
            {
                this.getCategoryData();
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the category's id
        /// </summary>
        public string CategoryID { get; set; }

        /// <summary>
        /// Gets or sets the category's title
        /// </summary>
        public string CategoryTitle
        {
            get
            {
                return this.categoryTitle;
            }

            set
            {
                if (!string.IsNullOrEmpty(value) && value != this.categoryTitle)
                {
                    this.categoryTitle = value;
                    this.RaisePropertyChanged(categoryTitlePropertyName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the category's video collection
        /// </summary>
        public ObservableCollection<CategoryVideoItem> CategoryVideoItems
        {
            get
            {
                return this.categoryVideoItems;
            }

            set
            {
                // A null value is ignored; only CleanLists sets the field back to null.
                if (value != null && !value.Equals(this.categoryVideoItems))
                {
                    if (this.categoryVideoItems != null)
                    {
                        this.categoryVideoItems.Clear();
                        this.categoryVideoItems = null;
                    }

                    this.categoryVideoItems = value;
                    this.RaisePropertyChanged(categoryVideoItemsPropertyName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the category's channel collection
        /// </summary>
        public ObservableCollection<ChannelItem> CategoryChannelItems
        {
            get
            {
                return this.categoryChannelItems;
            }

            set
            {
                if (value != null && !value.Equals(this.categoryChannelItems))
                {
                    if (this.categoryChannelItems != null)
                    {
                        this.categoryChannelItems.Clear();
                        this.categoryChannelItems = null;
                    }

                    this.categoryChannelItems = value;
                    this.RaisePropertyChanged(categoryChannelItemsPropertyName);
                }
            }
        }

        /// <summary>
        /// Gets the navigate to video details page command
        /// </summary>
        public RelayCommand<CategoryVideoItem> SelectedVideoItem { get; private set; }

        /// <summary>
        /// Gets the navigate to channel page command
        /// </summary>
        public RelayCommand<ChannelItem> SelectedChannel { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Creates the commands used to navigate to video and channel details pages
        /// </summary>
        private void createCommands()
        {
            // Executed to open the selected video in the Video details page
            this.SelectedVideoItem = new RelayCommand<CategoryVideoItem>(msg => this.openVideo(msg));

            // Executed to open the selected channel in the channel details page
            this.SelectedChannel = new RelayCommand<ChannelItem>(msg => this.openChannel(msg));
        }

        /// <summary>
        /// Executes the logic associated to the select video command
        /// </summary>
        /// <param name="item">Recieved message</param>
        private object openVideo(CategoryVideoItem item)
        {
            if (item != null)
            {
                Messenger.Default.Send(
                    new VideoSelectedArgs(item.VideoId, ViewHandler.Views.VideoDetailsView, null, null, false));

                ViewHandler.ChangeView(ViewHandler.Views.VideoDetailsView);
            }

            return null;
        }

        /// <summary>
        /// Executes the logic associated to the select channel command
        /// </summary>
        /// <param name="item">Received message</param>
        private object openChannel(ChannelItem item)
        {
            if (item != null)
            {
                Messenger.Default.Send(
                    new ChannelSelectedArgs(ViewHandler.Views.ChannelDetailsView, item.ChannelID, item.Name, false, false));

                ViewHandler.ChangeView(ViewHandler.Views.ChannelDetailsView);
            }

            return null;
        }

        #endregion

        #region HttpRequest methods
        /// <summary>
        /// Handles the errors from the requests
        /// </summary>
        /// <param name="info">The info of the failed request</param>
        protected override void HandleErrorResponse(RequestInfo info)
        {
            // SyncCount counts outstanding requests; the error is passed on only once the last of
            // them has finished, so two failures give one error report.
            this.SyncCount -= 1;

            // With both videos and channels requested, a failed first reply stays silent while the
            // other one is still pending.
            if (this.SyncCount == 0)
            {
                base.HandleErrorResponse(info);
            }
        }
        
        /// <summary>
        /// Processes the http web responses
        /// </summary>
        /// <param name="strResponse">The string response from the request</param>
        /// <param name="info">The request's information</param>
        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            // The count drops before parsing so an exception in parsing still marks this request
            // as finished.
            this.SyncCount -= 1;

            try
            {
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.CategoriesRelatedVideos:
                        var videos = ValrariaJsonConverter.Deserialize<CategoryVideos>(strResponse);

                        // A null VideoItems inside an "ok" reply throws and is reported by the
                        // catch as a failed request.
                        if (videos.Status == "ok" && videos.CategoryVideo != null)
                        {
                            foreach (var item in videos.CategoryVideo.VideoItems)
                            {
                                if (item.Thumbnails.ThumbnailList != null)
                                {
                                    item.SelectedThUrl = this.getThumbnailInList(
                                        ThumbnailSize.Small,
                                        item.Thumbnails.ThumbnailList,
                                        ThumbnailOrientation.Landscape);
                                }
                            }

                            // Create new observable collection with the objects of the web service response
                            this.CategoryVideoItems = new ObservableCollection<CategoryVideoItem>(videos.CategoryVideo.VideoItems);
                        }

                        break;

                    case RequestInfo.RequestType.CategoriesRelatedChannels:
                        var channels = ValrariaJsonConverter.Deserialize<CategoryChannels>(strResponse);

                        // A missing Channels object also throws here and is reported as a failed
                        // request.
                        if (channels.Status == "ok" && channels.Channels.AllCategoryChannels != null)
                        {
                            this.CategoryChannelItems = new ObservableCollection<ChannelItem>(channels.Channels.AllCategoryChannels);
                        }

                        break;
                }
            }
            catch (Exception)
            {
                // A reply that can't be read is shown as a failed request.
                base.HandleErrorResponse(info);
            }
        }

        #endregion

        
        
        /// <summary>
        /// Processes the selected category message
        /// </summary>
        /// <param name="e">Selected category message</param>
        private void OnCategorySelected(SelectedCategoryArgs e)
        {
            if (e.TargetView == ViewHandler.Views.CategoriesView)
            {
                // A repeated selection of the same category reloads only when NeedUpdate is set.
                if (this.CategoryID.Equals(e.CategoryId) && !this.NeedUpdate)
                {
                    return;
                }

                this.CategoryID = e.CategoryId;
                // Empty or null names are ignored by the setter, so the previous title can remain.
                this.CategoryTitle = e.CategoryName;
                this.CleanLists();
                this.getCategoryData();
            }
        }

        /// <summary>
        /// Sends url requests to get all the Category's content
        /// </summary>
        private void getCategoryData()
        {
            // Each request raises SyncCount by one, so a full load expects two responses or errors
            // before the count returns to zero.
            this.getCategoryVideos();
            this.getCategoryChannels();
        }

        /// <summary>
        /// Sends the http request to get the category's info
        /// </summary>
        private void getCategoryInfo()
        {
            bool error;
            string request = Categories.GetInfoUrl(out error, this.CategoryID);

            if (!error && !string.IsNullOrEmpty(request))
            {
                this.SendRequest(new RequestInfo(RequestInfo.RequestType.CategoriesInfo, request, "GET"));
            }
        }

        /// <summary>
        /// Sends the http request to get the category related videos
        /// </summary>
        private void getCategoryVideos()
        {
            bool error;
            // Only the first page of 50 items is requested, both here and for channels.
            string request = Categories.GetRelatedVideosUrl(out error, this.CategoryID, true, 1, 50);

            if (!error && !string.IsNullOrEmpty(request))
            {
                // The count rises only when a request is actually sent, keeping it equal to the
                // number of replies still expected.
                this.SyncCount += 1; 
                
                this.SendRequest(new RequestInfo(RequestInfo.RequestType.CategoriesRelatedVideos, request, "GET"));
            }
        }

        /// <summary>
        /// Sends the http request to get the related channels
        /// </summary>
        private void getCategoryChannels()
        {
            bool error;
            string request = Categories.GetRelatedChannelsUrl(out error, this.CategoryID, true, 1, 50);

            if (!error && !string.IsNullOrEmpty(request))
            {
                this.SyncCount += 1; 

                this.SendRequest(new RequestInfo(RequestInfo.RequestType.CategoriesRelatedChannels, request, "GET"));
            }
        }

        /// <summary>
        /// Removes all the contents of the lists and deletes the lists
        /// </summary>
        private void CleanLists()
        {
            if (this.categoryVideoItems != null)
            {
                this.categoryVideoItems.Clear();
                this.categoryVideoItems = null;
            }

            if (this.categoryChannelItems != null)
            {
                this.categoryChannelItems.Clear();
                this.categoryChannelItems = null;
            }
        }
    }
}
