/*
 * Searches videos for the text the user typed, fills a bindable list with the results, then
 * fetches a thumbnail for each result and attaches it to the matching item. Every request goes out
 * through the inherited SendRequest and comes back in HandleResponse or HandleErrorResponse. The
 * inherited SyncCount counts requests still outstanding, and IsReady turns true again only when
 * that count drops to zero. A search response starts one thumbnail request per result that has an
 * ID, so the busy state lasts until the last thumbnail response is handled. Selecting a result
 * broadcasts its ID and navigates to the details view, and the page lifecycle hooks re-run the
 * search when requests were still counted as pending.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Valraria.Constants;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.ValrariaApi.Activities;
using Valraria.Model.DataContracts;
using Valraria.Resources.Localization;

namespace Valraria.ViewModel
{
    public class SearchViewModel : RequestBase
    {
         const string thumbUrlPropertyName = "ThumbNailUrl";
         const string foundVideosPropertyName = "FoundVideos";
         /// <summary>
         /// Holds the name the IsReady setter raises for change notification, so it must stay equal
         /// to that property's name.
         /// </summary>
         const string isActivePropertyName = "IsReady";

        #region definitions
        
        /// <summary>
        /// Overwritten with each result's ID while a search response is parsed, so afterwards it
        /// holds the last valid ID in that response.
        /// </summary>
        string featuredVideoID = string.Empty;
        ObservableCollection<PopularVideoDetails> foundVideos;        
        string searchText = "";
        /// <summary>
        /// Starts true so the view is usable before any search; set false while requests are
        /// outstanding.
        /// </summary>
        bool isReady = true;
        #endregion

        #region constructors and destructors
        public SearchViewModel()
        {
            RegisterCommands();
        }
        #endregion

        #region abstract overrides
        //this is where you can reset your observable collections
        //to prevent a large instance being kept alive if the garbage
        //collector happens to run
        public override void Cleanup()
        {
            base.Cleanup();
            ClearVideoList();
        }

        //this is where you should save state to the state store that
        //you need when tombstoning your app.
        public override void Tombstoning()
        {
            base.Tombstoning();
        }

        /// <summary>
        /// The current collection is emptied before the reference is dropped, so a view still bound
        /// to that instance shows no items either.
        /// </summary>
        protected void ClearVideoList()
        {
            if (foundVideos != null)
            {
                foundVideos.Clear();
                foundVideos = null;
            }
        }
        #endregion

        #region state iteration overrides
        // Called when this page is revived from being tombstoned.
        // Place code to restore Page state (such as navigation and data binding) into this file. 
        public override void Revived()
        {
            base.Revived();

            //re-search here, since overview data may have changed
            if (SyncCount != 0)
            {
                // The counter is reset to zero first so the new search starts its own tally from
                // nothing.
                SyncCount = 0;
                searchVideo();
            }
        }

        // Called after control is returned from a Chooser, App.CurrentActivation and other cases .
        public override void Activated()
        {
            base.Activated();
            if (SyncCount != 0)
            {
                // Unlike Revived, the counter is not reset here, so the new search's requests are
                // counted on top of those already counted.
                searchVideo();
            }
        }
        #endregion

        #region helpers
        private void searchVideo()
        {
            // Skips the search while the box still holds the placeholder text from resources, so
            // the hint is never sent as a query.
            if (!string.Equals(AppResources.SEARCH_TEXTBLOCK_CONTENT, SearchText))
            {
                //clean up the search list
                ClearVideoList();

                bool connectedToInternet;
                // The out flag set by the url builder decides below whether the request is sent at
                // all.
                string url = VideoMethods.GetVideoSearchUrl(out connectedToInternet, SearchText, 50);
                if (!connectedToInternet)
                {
                    // The counter is raised before sending so the decrement in a response handler
                    // balances it; IsReady stays false until the count is back at zero.
                    ++SyncCount;
                    IsReady = false;
                    SendRequest(new RequestInfo(RequestInfo.RequestType.SearchedVideos, url, "GET"));
                }
            }
        }

        private void getVideosThumbnails(string videoId)
        {
            //get video thumbnails
            bool connectedToInternet;
            string url = VideoMethods.GetVideoThumbnailUrls(out connectedToInternet, videoId);
            // A thumbnail request is sent only when the builder yields a non-empty url and its out
            // flag is false; otherwise the video keeps no thumbnail and the counter is untouched.
            if (!connectedToInternet && !string.IsNullOrEmpty(url))
            {
                ++SyncCount;
                // The video ID travels with the request so the response can be matched to its list
                // item.
                SendRequest(new RequestInfo(RequestInfo.RequestType.Thumbnail, url, "GET", videoId));
            }
        }
        #endregion

        #region overrides
        protected override void HandleErrorResponse(RequestInfo info)
        {
            // Each failure settles one outstanding request; the base handler runs only once
            // nothing is pending, so a failed thumbnail request reaches it only when it was the
            // last one open.
            --SyncCount;
            if (SyncCount == 0)
            {
                IsReady = true;
            }

            if (SyncCount == 0)
            {
                base.HandleErrorResponse(info);
            }
        }

        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            // Decremented before parsing so the count is already settled if deserialization throws
            // and the catch below decides IsReady.
            --SyncCount;

            try
            {
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.Thumbnail:
                        Thumbnail tt = ValrariaJsonConverter.Deserialize<Thumbnail>(strResponse);
                        // Thumbnails are applied only when the status is ok and at least one entry
                        // is listed.
                        if (tt.Status == "ok" && tt.ThumbnailsInfo.Thumbnails != null && tt.ThumbnailsInfo.Thumbnails.Count > 0)
                        {
                            if (FoundVideos != null)
                            {
                                //make sure we get a thumbnail for the correct video
                                foreach (PopularVideoDetails vid in FoundVideos)
                                {
                                    // Matches on the ID sent with the request; only the first
                                    // matching item is updated.
                                    if (vid.VideoID == info.MessageId)
                                    {
                                        // Picks the small landscape entry from the returned list
                                        // through the inherited helper.
                                        vid.ThumbNailUrl = getThumbnailInList(RequestBase.ThumbnailSize.Small, tt.ThumbnailsInfo.Thumbnails, RequestBase.ThumbnailOrientation.Landscape);
                                        break;
                                    }
                                }
                            }
                        }
                        if (SyncCount == 0)
                        {
                            IsReady = true;
                        }

                        break;
                    case RequestInfo.RequestType.SearchedVideos:
                        {
                            PopularVideos videos = ValrariaJsonConverter.Deserialize<PopularVideos>(strResponse);
                            // An ok status with an empty or "0" total means no matches: the old
                            // list is discarded and a note is shown instead.
                            if (videos.Status == "ok" && (string.IsNullOrEmpty(videos.VideoInfo.Total) || videos.VideoInfo.Total.Equals("0")))
                            {
                                if (foundVideos != null)
                                {
                                    foundVideos.Clear();
                                    foundVideos = null;
                                }
                                ErrorMessages.ShowNote(AppResources.INFO_MSG_NOTHING_FOUND_CAPTION, AppResources.INFO_MSG_NOTHING_FOUND);
                                IsReady = true;
                            }
                            else
                            {
                                if (videos.Status == "ok" && videos.VideoInfo.Video != null)
                                {
                                    //Parse items
                                    List<PopularVideoDetails> tempItems = new List<PopularVideoDetails>();
                                    // Results that are null or have no ID are left out of the list
                                    // and get no thumbnail request.
                                    foreach (PopularVideoDetails video in videos.VideoInfo.Video)
                                    {
                                        //make sure the video has an ID
                                        if (video != null && !string.IsNullOrEmpty(video.VideoID))
                                        {
                                            featuredVideoID = video.VideoID;

                                            //get video thumbnails for this video
                                            getVideosThumbnails(featuredVideoID);

                                            tempItems.Add(video);
                                        }
                                    }
                                    // The new collection replaces the old one in one assignment,
                                    // raising a single change notification rather than one per
                                    // item.
                                    FoundVideos = new ObservableCollection<PopularVideoDetails>(tempItems);
                                }

                                // True only when no thumbnail request was sent; for example the
                                // search response brings the counter from 1 to 0, three results
                                // with IDs raise it to 3, and IsReady then waits for the third
                                // thumbnail response to bring it back to 0.
                                if (SyncCount == 0)
                                {
                                    IsReady = true;
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception)
            {
                //Handle errors here, better to silently ignore them than to bother user
                if (SyncCount == 0)
                {
                    // Parse failures are swallowed; the busy flag is cleared only if no other
                    // request is still pending.
                    IsReady = true;
                }
            }
        }
        #endregion

        #region Properties

        public RelayCommand<PopularVideoDetails> SelectedItem { get; private set; }
        public RelayCommand KeyPressCommand { get; private set; }

        #endregion

        #region Command methods

        protected void RegisterCommands()
        {
            SelectedItem = new RelayCommand<PopularVideoDetails>(msg =>
            {
                // A null selection is ignored, so no message is sent and no navigation happens.
                if (msg != null)
                {
                    openVideo(msg.VideoID);
                }
            });

            KeyPressCommand = new RelayCommand(search);
        }

        private void search()
        {
            // After the search starts, focus is moved to the app's root frame, taking it away from
            // the search box.
            searchVideo();
            ((App)App.Current).RootFrame.Focus();
        }

        private object openVideo(string videoID)
        {
            if (string.IsNullOrEmpty(videoID))
            {
                return null;
            }

            // The ID is broadcast before navigating, tagged with the details view as target, so
            // receivers that filter on TargetView, such as ShareViewModel, can tell it apart.
            Messenger.Default.Send<VideoSelectedArgs>(new VideoSelectedArgs(videoID, ViewHandler.Views.VideoDetailsView));
            ViewHandler.ChangeView(ViewHandler.Views.VideoDetailsView, null, NavigationStrategy.ForwardNormal);

            // Null is returned on both paths and the shown caller ignores the result.
            return null;
        }

        #endregion 

        #region Properties

        public ObservableCollection<PopularVideoDetails> FoundVideos
        {
            get
            {
                return foundVideos;
            }

            set
            {
                // Null and the instance already held are ignored, so no clearing or notification
                // happens for them; a different instance causes the old one to be emptied first.
                if (value != null && !value.Equals(foundVideos))
                {
                    if (foundVideos != null)
                    {
                        foundVideos.Clear();
                        foundVideos = null;
                    }

                    foundVideos = value;
                    RaisePropertyChanged(foundVideosPropertyName);
                }
            }
        }

        public string SearchText 
        { 
          get { return searchText; } 
          // No change notification is raised here; the text is only read when a search runs.
          set { searchText = value; } 
        }

        public bool IsReady
        {
            get
            {
                return isReady;
            }

            set
            {
                isReady = value;
                // Notifies under isActivePropertyName on every set, even when the value is
                // unchanged.
                RaisePropertyChanged(isActivePropertyName);
            }
        }
        #endregion
    }
}
