/*
 * Keeps one shared instance of each page view model in static fields and exposes each through a
 * static getter and an instance getter used for binding. Every static getter goes through a Create
 * method that builds the model only when its field is null. Each Clear method calls Cleanup and
 * then nulls the field, so the next access builds a fresh model. At start, LoadModel restores
 * stored models when the app was tombstoned and then calls CreateModels, which fills the gaps and
 * activates the models. SaveModel first marks the models whose pages are in the back stack or on
 * screen, then stores main and the marked models, and finally flushes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using Microsoft.Phone.Controls;
using Valraria.InfraStructure.Utilities;

namespace Valraria.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        #region Variables

        /// <summary>
        /// Each field holds the single shared instance of its model, and null means not built, not
        /// loaded, or cleared. Because the fields are static, every ViewModelLocator object sees
        /// the same models.
        /// </summary>
        private static MainViewModel main;
        private static VideoDetailsViewModel videoDetails;
        private static ChannelsViewModel channelsViewModel;
        private static VideoPlayerViewModel videoPlayer;
        private static MyVideosViewModel myVideosViewModel;
        private static SearchViewModel searchViewModel;
        private static ShareViewModel shareViewModel;
        private static ChannelDetailsViewModel channelViewModel;
        private static CategoryDetailsViewModel categoriesViewModel;
        private static AccountViewModel accountViewModel;
        private static CollectionsViewModel collectionsViewModel;
        private static AlbumDetailsViewModel albumViewModel;
        private static GroupDetailsViewModel groupDetailsViewModel;
        private static UploadViewModel upload;
        private static NewUploadViewModel newUploadViewModel;
        private static PasswordViewModel passwordViewModel;
        private static ChoosePeopleViewModel choosePeopleViewModel;
        private static CommentsViewModel commentsViewModel;

        #endregion
        
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {

        }

        /// <summary>
        /// Create viewmodels and activate them
        /// </summary>
        static private void CreateModels()
        {
            var list = new List<ViewModelBase>(22); // create a list with a capacity of 22, to avoid any resizing


            // Each Create call returns an instance that ReloadModels has already restored, so
            // revived models are kept and only missing ones are built. PasswordViewModel is not in
            // this list; it is built only when Password or PasswordStatic is first read.
            list.Add(CreateMain());
            list.Add(CreateVideoDetails());
            list.Add(CreateChannels());
            list.Add(CreateVideoPlayer());
            list.Add(CreateMyVideos());
            list.Add(CreateSearch());
            list.Add(CreateShare());
            list.Add(CreateChannel());
            list.Add(CreateCategories());
            list.Add(CreateAccount());
            list.Add(CreateCollections());
            list.Add(CreateAlbum());
            list.Add(CreateGroupDetails());
            list.Add(CreateUpload());
            list.Add(CreateNewUpload());
            list.Add(CreateChoosePeople());
            list.Add(CreateCommentsViewModel());

            // Activated is called on every listed model that derives from RequestBase, including
            // the revived ones. Because LoadModel reloads before it creates, activation always
            // comes after revival.
            list.ForEach(o => { var v = o as RequestBase; if (v != null) { v.Activated(); } });

            // The list exists only to drive activation. The models remain reachable through the
            // static fields after the list is cleared.
            list.Clear();
            list = null;
        }

        /// <summary>
        /// Reads a stored instance of T from App.Database. On a miss it logs an error naming the
        /// type and returns null, which leaves the caller's field null so that the matching Create
        /// method builds a new model later.
        /// </summary>
        static private T LoadViewModel<T>(ILogging logger)
            where T: class, new()
        {
            var o = App.Database.Load<T>(true);
            if( o == null) // a load miss returns null
            {
                logger.PrintToAppErrorLog(new Exception("LoadViewModel returns null for Type " + typeof(T).FullName));
            }
            return o;
        }

        /// <summary>
        /// Writes a model only when it derives from RequestBase and CheckTombstoneState has marked
        /// it NeedTombstone. A null model, or one that is not marked, is skipped. Tombstoning runs
        /// before Save, so whatever it changes is part of what gets written.
        /// </summary>
        static private void SaveViewModel<T>(T o)
            where T: class, new()
        {
            var v = o as ViewModel.RequestBase;
            if( v != null && v.NeedTombstone)
            {
                v.Tombstoning();
                App.Database.Save(o);
            }
        }

        /// <summary>
        /// Replaces every static field with its stored copy or with null, then calls Revived on
        /// each model that was loaded. A null App.Database is logged, but the loads still go ahead.
        /// </summary>
        static private void ReloadModels(ILogging logger)
        {
            if(App.Database == null)
            {
                logger.PrintToAppErrorLog(new Exception("App.Database is null"));
            }

            // Fields are overwritten even with null, so any model built before this call is
            // dropped from the locator.
            main = LoadViewModel<MainViewModel>(logger);
            videoDetails = LoadViewModel<VideoDetailsViewModel>(logger);
            channelsViewModel = LoadViewModel<ChannelsViewModel>(logger);
            videoPlayer = LoadViewModel<VideoPlayerViewModel>(logger);
            myVideosViewModel = LoadViewModel<MyVideosViewModel>(logger);
            searchViewModel = LoadViewModel<SearchViewModel>(logger);
            shareViewModel = LoadViewModel<ShareViewModel>(logger);
            channelViewModel = LoadViewModel<ChannelDetailsViewModel>(logger);
            categoriesViewModel = LoadViewModel<CategoryDetailsViewModel>(logger);
            accountViewModel = LoadViewModel<AccountViewModel>(logger);
            collectionsViewModel = LoadViewModel<CollectionsViewModel>(logger);
            albumViewModel = LoadViewModel<AlbumDetailsViewModel>(logger);
            groupDetailsViewModel = LoadViewModel<GroupDetailsViewModel>(logger);
            upload = LoadViewModel<UploadViewModel>(logger);
            newUploadViewModel = LoadViewModel<NewUploadViewModel>(logger);
            passwordViewModel = LoadViewModel<PasswordViewModel>(logger);
            choosePeopleViewModel = LoadViewModel<ChoosePeopleViewModel>(logger);
            commentsViewModel = LoadViewModel<CommentsViewModel>(logger);

            // Like the others, main is revived only when it was loaded; a missing stored
            // MainViewModel is left for CreateModels to build. SaveModel always stores main, which is why it is expected
            // to be present.
            if (main != null)
            {
                main.Revived();
            }
            if (videoDetails != null)
            {
                videoDetails.Revived();
            }
            if (channelsViewModel != null)
            {
                channelsViewModel.Revived();
            }
            if (videoPlayer != null)
            {
                videoPlayer.Revived();
            }
            if (myVideosViewModel != null)
            {
                myVideosViewModel.Revived();
            }
            if (searchViewModel != null)
            {
                searchViewModel.Revived();
            }
            // shareViewModel and passwordViewModel are loaded above but are not given a Revived
            // call in this sequence.
            if (channelViewModel != null)
            {
                channelViewModel.Revived();
            }
            if (categoriesViewModel != null)
            {
                categoriesViewModel.Revived();
            }
            if (accountViewModel != null)
            {
                accountViewModel.Revived();
            }
            if (collectionsViewModel != null)
            {
                collectionsViewModel.Revived();
            }
            if (albumViewModel != null)
            {
                albumViewModel.Revived();
            }
            if (newUploadViewModel != null)
            {
                newUploadViewModel.Revived();
            }
            if (groupDetailsViewModel != null)
            {
                groupDetailsViewModel.Revived();
            }
            if (upload != null)
            {
                upload.Revived();
            }
            if (choosePeopleViewModel != null)
            {
                choosePeopleViewModel.Revived();
            }
            if (commentsViewModel != null)
            {
                commentsViewModel.Revived();
            }
        }

        /// <summary>
        /// When tombstoned is true, stored models are restored first so that CreateModels keeps
        /// them and builds only the rest. Example: if only MainViewModel and SearchViewModel were
        /// stored, those two are revived, the other fifteen in CreateModels are created new, and
        /// then each of the seventeen that derives from RequestBase is activated.
        /// </summary>
        static public void LoadModel(bool tombstoned, ILogging logger)
        {
            if (tombstoned)
            {
                ReloadModels(logger);
            }
            CreateModels();
        }

        /// <summary>
        /// Marks for saving the model of every page the user could return to, plus the page now
        /// showing. RootVisual is cast to PhoneApplicationFrame to reach its BackStack, and entries
        /// with no Source are skipped.
        /// </summary>
        static private void checkBackStack()
        {
            var backstack = ((PhoneApplicationFrame)Application.Current.RootVisual).BackStack;
            foreach (var backState in backstack)
            {
                if (backState.Source != null)
                {
                    CheckTombstoneState(backState.Source.ToString());
                }
            }

            string url = ViewHandler.GetCurrentViewUri(); // the backstack does not contain the current URI, so look for it here
            // A null current URI is skipped here, and CheckTombstoneState also returns early on an
            // empty one.
            if (url != null)
            {
                CheckTombstoneState(url);
            }
        }

        /// <summary>
        /// Compares the URI with each view's source in turn and sets NeedTombstone on the matching
        /// model. Only the first matching branch runs. Every view is matched with Equals except
        /// MyVideosView, which uses Contains, so a longer URI that includes the My Videos source
        /// still matches while the other views must match exactly.
        /// </summary>
        static private void CheckTombstoneState(string uri)
        {
            if (String.IsNullOrEmpty(uri))
                return;

            if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.VideoDetailsView)))
            {
                videoDetails.NeedTombstone = true;
            }
            else if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.ChannelsView)))
            {
                channelsViewModel.NeedTombstone = true;
            }
            else if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.VideoPlayerView)))
            {
                videoPlayer.NeedTombstone = true;
            }
            else if (uri.Contains(ViewHandler.GetViewSource(ViewHandler.Views.MyVideosView)))
            {
                myVideosViewModel.NeedTombstone = true;
            }
            else if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.SearchView)))
            {
                searchViewModel.NeedTombstone = true;
            }
            else if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.ChannelDetailsView)))
            {
                // The channel details page also marks the collections model, so both are stored
                // when this page is in the stack. The collections model is likewise marked by its
                // own CollectionsView branch below.
                channelViewModel.NeedTombstone = true;
                collectionsViewModel.NeedTombstone = true;
            }
            else if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.CategoriesView)))
            {
                categoriesViewModel.NeedTombstone = true;
            }
            else if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.AccountView)))
            {
                accountViewModel.NeedTombstone = true;
            }
            else if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.CollectionsView)))
            {
                collectionsViewModel.NeedTombstone = true;
            }
            else if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.AlbumView)))
            {
                albumViewModel.NeedTombstone = true;
            }
            else if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.GroupDetailsView)))
            {
                groupDetailsViewModel.NeedTombstone = true;
            }
            else if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.UploadView)))
            {
                upload.NeedTombstone = true;
            }
            else if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.NewUploadView)))
            {
                newUploadViewModel.NeedTombstone = true;
            }
            else if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.ChoosePeopleView)))
            {
                choosePeopleViewModel.NeedTombstone = true;
            }
            else if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.CommentsPage)))
            {
                commentsViewModel.NeedTombstone = true;
            }
            else if (uri.Equals(ViewHandler.GetViewSource(ViewHandler.Views.MainView)))
            {
                main.NeedTombstone = true;
            }
            else
            {
                // A URI that matches no view is only logged, and no model is marked.
                Logging.Instance.PrintToAppErrorLog(string.Format(
                    CultureInfo.InvariantCulture,
                    "> Not need to save: view: {0}",
                    uri ));
            }
        }

        /// <summary>
        /// Order matters here: the back-stack check has to come first, because SaveViewModel stores
        /// only models that are already marked.
        /// </summary>
        static public void SaveModel()
        {
            checkBackStack(); // Set NeedTomstone to true if the model's view has one instance in the back stack

            // Unlike the other models, main is written with no NeedTombstone check, so every
            // completed save leaves a stored MainViewModel behind.
            try
            {
                App.Database.Save(main); // Main is a always present, to know if the model has to be Tombstoned
            }
            catch(NullReferenceException) // Exit if Mvvm is not correctly setup. For instance when using Wintellect when executing on UT, thanks to the BaseUT 
            {
                return;
            }

            // None of the branches in CheckTombstoneState marks shareViewModel or
            // passwordViewModel, so these two calls store them only if NeedTombstone was set on
            // them elsewhere.
            SaveViewModel(videoDetails);
            SaveViewModel(channelsViewModel);
            SaveViewModel(videoPlayer);
            SaveViewModel(myVideosViewModel);
            SaveViewModel(searchViewModel);
            SaveViewModel(shareViewModel);
            SaveViewModel(channelViewModel);
            SaveViewModel(categoriesViewModel);
            SaveViewModel(accountViewModel);
            SaveViewModel(collectionsViewModel);
            SaveViewModel(albumViewModel);
            SaveViewModel(groupDetailsViewModel);
            SaveViewModel(upload);
            SaveViewModel(newUploadViewModel);
            SaveViewModel(passwordViewModel);
            SaveViewModel(choosePeopleViewModel);
            SaveViewModel(commentsViewModel);

            // Flush runs once, after all the saves. The early return above skips both the
            // remaining saves and this flush.
            App.Database.Flush();
        }

        /// <summary>
        /// Static access to the shared player model, which is built on first use.
        /// </summary>
        static public VideoPlayerViewModel VideoPlayer
        {
            get
            {
                return CreateVideoPlayer();
            }
        }

        /// <summary>
        /// Returns the same shared instance as VideoPlayer.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Performance",
            "CA1822:MarkMembersAsStatic",
            Justification = "This non-static member is needed for data binding purposes.")]
        public static VideoPlayerViewModel Video
        {
            get
            {
                return VideoPlayer;
            }
        }

        /// <summary>
        /// Lazily builds and caches the player model. Every getter and CreateModels share this one
        /// instance until ClearVideoPlayer nulls the field.
        /// </summary>
        private static VideoPlayerViewModel CreateVideoPlayer()
        {
            if (videoPlayer == null)
            {
                videoPlayer = new VideoPlayerViewModel();
            }
            return videoPlayer;
        }

        /// <summary>
        /// Cleanup runs on the old instance before the field is nulled, and the next access builds
        /// a new player. When no player is held, the call does nothing.
        /// </summary>
        public static void ClearVideoPlayer()
        {
            if (videoPlayer != null)
            {
                videoPlayer.Cleanup();
                videoPlayer = null;
            }
        }

        /// <summary>
        /// Goes through CreateMain, so reading it never yields null. After ReloadModels it returns
        /// the revived instance.
        /// </summary>
        static public MainViewModel MainStatic
        {
            get
            {  
                return CreateMain();
            }
        }

        /// <summary>
        /// Instance wrapper over MainStatic for bindings that resolve paths on a locator object. It
        /// returns the same shared instance as the static getter, and every instance getter below
        /// follows this pattern.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Performance",
            "CA1822:MarkMembersAsStatic",
            Justification = "This non-static member is needed for data binding purposes.")]
        public MainViewModel Main
        {
            get
            {
                return MainStatic;
            }
        }

        /// <summary>
        /// After this, MainStatic builds a brand-new MainViewModel, and any bindings still holding
        /// the old one keep a cleaned-up object.
        /// </summary>
        static public void ClearMain()
        {
            if (main != null)
            {
                main.Cleanup();
                main = null;
            }

        }

        /// <summary>
        /// CreateMain, CreateVideoDetails and CreateVideoPlayer are private, while the Create
        /// methods further down are public, so outside code can force those other models into
        /// existence.
        /// </summary>
        private static MainViewModel CreateMain()
        {
            if (main == null)
            {
                main = new MainViewModel();
            }
            return main;
        }

        /// <summary>
        /// Returns the cached details model, or builds one if none is held.
        /// </summary>
        static public VideoDetailsViewModel VideoDetailsStatic
        {
            get
            {
                return CreateVideoDetails();
            }
        }

        [SuppressMessage(
            "Microsoft.Performance",
            "CA1822:MarkMembersAsStatic",
            Justification = "This non-static member is needed for data binding purposes.")]
        public VideoDetailsViewModel VideoDetails
        {
            get
            {
                return VideoDetailsStatic;
            }
        }

        /// <summary>
        /// Null-safe: nothing happens when no details model is held.
        /// </summary>
        static public void ClearVideoDetails()
        {
            if (videoDetails != null)
            {
                videoDetails.Cleanup();
                videoDetails = null;
            }
        }

        private static VideoDetailsViewModel CreateVideoDetails()
        {
            if (videoDetails == null)
            {
                videoDetails = new VideoDetailsViewModel();
            }
            return videoDetails;
        }

        /// <summary>
        /// Same lazy getter pattern as MainStatic, backed by channelsViewModel.
        /// </summary>
        static public ChannelsViewModel ChannelsStatic
        {
            get
            {
                return CreateChannels();
            }
        }

        [SuppressMessage(
            "Microsoft.Performance",
            "CA1822:MarkMembersAsStatic",
            Justification = "This non-static member is needed for data binding purposes.")]
        public ChannelsViewModel Channels
        {
            get
            {
                return ChannelsStatic;
            }
        }

        /// <summary>
        /// Cleans up and drops the channels model. The next ChannelsStatic read builds a new one.
        /// </summary>
        static public void ClearChannels()
        {
            if (channelsViewModel != null)
            {
                channelsViewModel.Cleanup();
                channelsViewModel = null;
            }
        }

        /// <summary>
        /// Public, so any caller can ensure the channels model exists. Repeated calls return the
        /// same instance.
        /// </summary>
        public static ChannelsViewModel CreateChannels()
        {
            if (channelsViewModel == null)
            {
                channelsViewModel = new ChannelsViewModel();
            }
            return channelsViewModel;
        }

        /// <summary>
        /// Backed by myVideosViewModel, which CheckTombstoneState marks through a Contains match
        /// rather than an exact URI match.
        /// </summary>
        static public MyVideosViewModel MyVideosStatic
        {
            get
            {
                return CreateMyVideos();
            }
        }

        [SuppressMessage(
           "Microsoft.Performance",
           "CA1822:MarkMembersAsStatic",
           Justification = "This non-static member is needed for data binding purposes.")]
        public MyVideosViewModel MyVideos
        {
            get
            {
                return MyVideosStatic;
            }
        }

        /// <summary>
        /// Calls Cleanup before dropping the reference, matching the other Clear methods.
        /// </summary>
        static public void ClearMyVideos()
        {
            if (myVideosViewModel != null)
            {
                myVideosViewModel.Cleanup();
                myVideosViewModel = null;
            }
        }

        public static MyVideosViewModel CreateMyVideos()
        {
            if (myVideosViewModel == null)
            {
                myVideosViewModel = new MyVideosViewModel();
            }
            return myVideosViewModel;
        }

        /// <summary>
        /// Lazily built search model, shared by the static and instance getters.
        /// </summary>
        static public SearchViewModel SearchStatic
        {
            get
            {
                return CreateSearch();
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Performance",
            "CA1822:MarkMembersAsStatic",
            Justification="This non-static member is needed for data binding purposes.")]
        public SearchViewModel Search
        {
            get
            {
                return SearchStatic;
            }
        }

        /// <summary>
        /// Null-safe; the next SearchStatic read builds a fresh search model.
        /// </summary>
        static public void ClearSearch()
        {
            if (searchViewModel != null)
            {
                searchViewModel.Cleanup();
                searchViewModel = null;
            }
        }

        public static SearchViewModel CreateSearch()
        {
            if (searchViewModel == null)
            {
                searchViewModel = new SearchViewModel();
            }
            return searchViewModel;
        }

        /// <summary>
        /// Share model getter. ReloadModels loads this model but does not call Revived on it.
        /// </summary>
        static public ShareViewModel ShareStatic
        {
            get
            {
                return CreateShare();
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
           "Microsoft.Performance",
            "CA1822:MarkMembersAsStatic",
            Justification = "This non-static member is needed for data binding purposes.")]
        public ShareViewModel Share
        {
            get
            {
                return ShareStatic;
            }
        }

        /// <summary>
        /// Null-safe clear of the share model.
        /// </summary>
        static public void ClearShare()
        {
            if (shareViewModel != null)
            {
                shareViewModel.Cleanup();
                shareViewModel = null;
            }
        }

        public static ShareViewModel CreateShare()
        {
            if (shareViewModel == null)
            {
                shareViewModel = new ShareViewModel();
            }
            return shareViewModel;
        }

        /// <summary>
        /// Backs the ChannelDetails binding. A saved channel details page marks both this model and
        /// the collections model.
        /// </summary>
        static public ChannelDetailsViewModel ChannelStatic
        {
            get
            {
                return CreateChannel();
            }
        } 
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Performance", 
            "CA1822:MarkMembersAsStatic",
            Justification="This non-static member is needed for data binding purposes.")]
        public ChannelDetailsViewModel ChannelDetails
        {
            get
            {
                return ChannelStatic;
            }
        }

        /// <summary>
        /// Clears only the channel details model. The collections model marked alongside it is left
        /// as it is.
        /// </summary>
        static public void ClearChannel()
        {
            if (channelViewModel != null)
            {
                channelViewModel.Cleanup();
                channelViewModel = null;
            }
        }

        /// <summary>
        /// Returns the existing channel details model or creates one, and never returns null.
        /// </summary>
        public static ChannelDetailsViewModel CreateChannel()
        {
            if (channelViewModel == null)
            {
                channelViewModel = new ChannelDetailsViewModel();
            }
            return channelViewModel;
        }

        /// <summary>
        /// Category details model, marked for saving when the categories page is in the stack.
        /// </summary>
        static public CategoryDetailsViewModel CategoriesStatic
        {
            get
            {
                return CreateCategories();
            }
        } 
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Performance", 
            "CA1822:MarkMembersAsStatic",
            Justification="This non-static member is needed for data binding purposes.")]
        public CategoryDetailsViewModel Categories
        {
            get
            {
                return CategoriesStatic;
            }
        }

        /// <summary>
        /// Null-safe clear; the next read of CategoriesStatic creates a new model.
        /// </summary>
        static public void ClearCategories()
        {
            if (categoriesViewModel != null)
            {
                categoriesViewModel.Cleanup();
                categoriesViewModel = null;
            }
        }

        public static CategoryDetailsViewModel CreateCategories()
        {
            if (categoriesViewModel == null)
            {
                categoriesViewModel = new CategoryDetailsViewModel();
            }
            return categoriesViewModel;
        }

        /// <summary>
        /// Account model getter, built on first read and shared afterwards.
        /// </summary>
        public static AccountViewModel AccountStatic
        {
            get
            {
                return CreateAccount();
            }
        } 

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Performance", 
            "CA1822:MarkMembersAsStatic",
            Justification="This non-static member is needed for data binding purposes.")]
        public AccountViewModel Account
        {
            get
            {
                return AccountStatic;
            }
        }

        /// <summary>
        /// Cleans up and drops the account model, if one is held.
        /// </summary>
        public static void ClearAccount()
        {
            if (accountViewModel != null)
            {
                accountViewModel.Cleanup();
                accountViewModel = null;
            }
        }

        public static AccountViewModel CreateAccount()
        {
            if (accountViewModel == null)
            {
                accountViewModel = new AccountViewModel();
            }
            return accountViewModel;
        }

        /// <summary>
        /// Collections model, which can be marked for saving by the collections page or by the
        /// channel details page.
        /// </summary>
        static public CollectionsViewModel CollectionsStatic
        {
            get
            {
                return CreateCollections();
            }
        } 

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Performance", 
            "CA1822:MarkMembersAsStatic",
            Justification="This non-static member is needed for data binding purposes.")]
        public CollectionsViewModel Collections
        {
            get
            {
                return CollectionsStatic;
            }
        }
        /// <summary>
        /// Null-safe clear of the collections model.
        /// </summary>
        static public void ClearCollections()
        {
            if (collectionsViewModel != null)
            {
                collectionsViewModel.Cleanup();
                collectionsViewModel = null;
            }
        }

        public static CollectionsViewModel CreateCollections()
        {
            if (collectionsViewModel == null)
            {
                collectionsViewModel = new CollectionsViewModel();
            }
            return collectionsViewModel;
        }

        /// <summary>
        /// Album details model getter, built lazily.
        /// </summary>
        static public AlbumDetailsViewModel AlbumStatic
        {
            get
            {
                return CreateAlbum();
            }
        } 
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Performance", 
            "CA1822:MarkMembersAsStatic",
            Justification="This non-static member is needed for data binding purposes.")]
        public AlbumDetailsViewModel Album
        {
            get
            {
                return AlbumStatic;
            }
        }

        /// <summary>
        /// Cleans up and drops the album model, if one is held.
        /// </summary>
        static public void ClearAlbum()
        {
            if (albumViewModel != null)
            {
                albumViewModel.Cleanup();
                albumViewModel = null;
            }
        }

        public static AlbumDetailsViewModel CreateAlbum()
        {
            if (albumViewModel == null)
            {
                albumViewModel = new AlbumDetailsViewModel();
            }
            return albumViewModel;
        }

        /// <summary>
        /// Group details model getter, built lazily and shared.
        /// </summary>
        static public GroupDetailsViewModel GroupDetailsStatic
        {
            get
            {
                return CreateGroupDetails();
            }
        } 
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Performance", 
            "CA1822:MarkMembersAsStatic",
            Justification="This non-static member is needed for data binding purposes.")]
        public GroupDetailsViewModel GroupDetails
        {
            get
            {
                return GroupDetailsStatic;
            }
        }

        /// <summary>
        /// Null-safe clear of the group details model.
        /// </summary>
        static public void ClearGroupDetails()
        {
            if (groupDetailsViewModel != null)
            {
                groupDetailsViewModel.Cleanup();
                groupDetailsViewModel = null;
            }
        }

        public static GroupDetailsViewModel CreateGroupDetails()
        {
            if (groupDetailsViewModel == null)
            {
                groupDetailsViewModel = new GroupDetailsViewModel();
            }
            return groupDetailsViewModel;
        }

        /// <summary>
        /// Backed by the field named upload, which CheckTombstoneState marks for the upload page.
        /// </summary>
        static public UploadViewModel UploadStatic
        {
            get
            {
                return CreateUpload();
            }
        } 
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Performance",
            "CA1822:MarkMembersAsStatic",
            Justification="This non-static member is needed for data binding purposes.")]
        public UploadViewModel Upload
        {
            get
            {
                return UploadStatic;
            }
        }

        /// <summary>
        /// Cleans up and drops the upload model. The next access creates a new one.
        /// </summary>
        static public void ClearUpload()
        {
            if (upload != null)
            {
                upload.Cleanup();
                upload = null;
            }
        }

        public static UploadViewModel CreateUpload()
        {
            if (upload == null)
            {
                upload = new UploadViewModel();
            }
            return upload;
        }

        /// <summary>
        /// New-upload model getter, built lazily.
        /// </summary>
        static public NewUploadViewModel NewUploadStatic
        {
            get
            {
                return CreateNewUpload();
            }
        } 
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Performance",
            "CA1822:MarkMembersAsStatic",
            Justification="This non-static member is needed for data binding purposes.")]
        public NewUploadViewModel NewUpload
        {
            get
            {
                return NewUploadStatic;
            }
        }

        /// <summary>
        /// Null-safe clear of the new-upload model.
        /// </summary>
        static public void ClearNewUpload()
        {
            if (newUploadViewModel != null)
            {
                newUploadViewModel.Cleanup();
                newUploadViewModel = null;
            }
        }

        public static NewUploadViewModel CreateNewUpload()
        {
            if (newUploadViewModel == null)
            {
                newUploadViewModel = new NewUploadViewModel();
            }
            return newUploadViewModel;
        }

        /// <summary>
        /// Password model, which is built only here, on first read, because CreateModels does not
        /// create it. LoadModel therefore never activates it.
        /// </summary>
        static public PasswordViewModel PasswordStatic
        {
            get
            {
                return CreatePassword();
            }
        } 
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Performance",
            "CA1822:MarkMembersAsStatic",
            Justification="This non-static member is needed for data binding purposes.")]
        public PasswordViewModel Password
        {
            get
            {
                return PasswordStatic;
            }
        }

        /// <summary>
        /// Null-safe clear of the password model.
        /// </summary>
        static public void ClearPassword()
        {
            if (passwordViewModel != null)
            {
                passwordViewModel.Cleanup();
                passwordViewModel = null;
            }
        }

        public static PasswordViewModel CreatePassword()
        {
            if (passwordViewModel == null)
            {
                passwordViewModel = new PasswordViewModel();
            }
            return passwordViewModel;
        }

        /// <summary>
        /// Choose-people model getter, built lazily and shared.
        /// </summary>
        static public ChoosePeopleViewModel ChoosePeopleStatic
        {
            get
            {
                return CreateChoosePeople();
            }
        } 
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Performance",
            "CA1822:MarkMembersAsStatic",
            Justification="This non-static member is needed for data binding purposes.")]
        public ChoosePeopleViewModel ChoosePeople
        {
            get
            {
                return ChoosePeopleStatic;
            }
        }

        /// <summary>
        /// Cleans up and drops the choose-people model, if one is held.
        /// </summary>
        static public void ClearChoosePeople()
        {
            if (choosePeopleViewModel != null)
            {
                choosePeopleViewModel.Cleanup();
                choosePeopleViewModel = null;
            }
        }

        public static ChoosePeopleViewModel CreateChoosePeople()
        {
            if (choosePeopleViewModel == null)
            {
                choosePeopleViewModel = new ChoosePeopleViewModel();
            }
            return choosePeopleViewModel;
        }

        /// <summary>
        /// Checks for null itself before calling the Create method, and ends up with the same
        /// cached instance as the other getters.
        /// </summary>
        static public CommentsViewModel CommentsViewModelStatic
        {
            get
            {
                if ( commentsViewModel == null)
                {
                    CreateCommentsViewModel();
                }
                return commentsViewModel;
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Performance",
            "CA1822:MarkMembersAsStatic",
            Justification = "This non-static member is needed for data binding purposes.")]
        public CommentsViewModel CommentsViewModel
        {
            get
            {
                return CommentsViewModelStatic;
            }
        }

        /// <summary>
        /// Null-safe clear of the comments model.
        /// </summary>
        static public void ClearCommentsViewModel()
        {
            if (commentsViewModel != null)
            {
                commentsViewModel.Cleanup();
                commentsViewModel = null;
            }
        }

        /// <summary>
        /// Builds the comments model only when none is held, and returns the cached one otherwise.
        /// </summary>
        public static CommentsViewModel CreateCommentsViewModel()
        {
            if (commentsViewModel == null)
            {
                commentsViewModel = new CommentsViewModel();
            }
            return commentsViewModel;
        }

        /// <summary>
        /// Clears all eighteen models, starting with main. Each Clear call is null-safe, so running
        /// Cleanup a second time does nothing. Afterwards any getter builds a fresh model.
        /// </summary>
        static public void Cleanup()
        {
            ClearMain();
            ClearVideoDetails();
            ClearVideoPlayer();
            ClearChannels();
            ClearMyVideos();
            ClearSearch();
            ClearShare();
            ClearChannel();
            ClearCategories();
            ClearAccount();
            ClearCollections();
            ClearAlbum();
            ClearGroupDetails();
            ClearUpload();
            ClearNewUpload();
            ClearPassword();
            ClearChoosePeople();
            ClearCommentsViewModel();
        }
    }
}
