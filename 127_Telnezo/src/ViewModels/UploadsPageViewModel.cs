/*
 * Backs a page that lists the current user's local videos and lets the user delete, upload, change
 * the privacy of, or share them. On each navigation to the page, GetLocalVideosAsync rebuilds the
 * Videos collection from the user's own local folder and from camera-roll files that have a cached
 * upload state, passing every file through GetVideo. The bulk commands take the items handed over
 * by the view, act on them one at a time, and then leave selection mode. IsSelectionEnabled and
 * NoVideos raise property changes so the view can switch modes and show an empty state, and the
 * back key leaves selection mode before it allows navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Telnezo.Api;
using Telnezo.Api.Cache;
using Telnezo.Common.Controllers;
using Telnezo.Common.Model;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.SystemInteraction;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Resources;
using Telnezo.Services.Videos;
using Windows.Storage;

namespace Telnezo.ViewModels
{
    public class UploadsPageViewModel : VMBasePage
    {
        private readonly INavigationService navService;

        /// <summary>
        /// Turns files into LocalVideoViewModel instances in GetVideo.
        /// </summary>
        private IVideosService cacheVideosService;

        private readonly ISystemInteractionService sysService;

        private DelegateCommand newVideoCommand;

        private DelegateCommand<IList<object>> deleteCommand;

        private DelegateCommand<IList<object>> uploadCommand;

        private DelegateCommand<IList<object>> privacyCommand;

        private readonly DelegateCommand<object> shareCommand;

        private DelegateCommand selectCommand;

        private DelegateCommand moveToMoviesCommand;

        /// <summary>
        /// Created once in the constructor and only cleared and refilled afterwards, so views bound
        /// to Videos keep the same instance across navigations.
        /// </summary>
        private ObservableCollection<VideoViewModel> videos;

        /// <summary>
        /// True while the view is in multi-select mode: SelectCommand sets it, and each bulk
        /// command and the back key clear it.
        /// </summary>
        private bool isSelectionEnabled;

        /// <summary>
        /// Recomputed after loading and after each deletion.
        /// </summary>
        private bool noVideos;

        public UploadsPageViewModel(INavigationService navService, IVideosService cacheVideosService, ISystemInteractionService sysService)
        {
            this.navService = navService;
            this.cacheVideosService = cacheVideosService;
            this.sysService = sysService;
            isSelectionEnabled = false;


            newVideoCommand = new DelegateCommand(NewVideoCommandExecute);
            deleteCommand = new DelegateCommand<IList<object>>(DeleteCommandExecute);
            uploadCommand = new DelegateCommand<IList<object>>(UploadCommandExecute);
            privacyCommand = new DelegateCommand<IList<object>>(PrivacyCommandExecute);
            selectCommand = new DelegateCommand(SelectCommandExecute);
            moveToMoviesCommand = new DelegateCommand(MoveToMoviesCommandExecute);
            shareCommand = new DelegateCommand<object>(ShareCommandExecute);
            videos = new ObservableCollection<VideoViewModel>();
        }

        public ObservableCollection<VideoViewModel> Videos
        {
            get
            {
                return videos;
            }
        }

        public bool IsSelectionEnabled
        {
            get
            {
                return isSelectionEnabled;
            }
            set
            {
                isSelectionEnabled = value;
                RaisePropertyChanged("IsSelectionEnabled");
            }
        }

        public ICommand NewVideoCommand
        {
            get
            {
                return newVideoCommand;
            }
        }

        public ICommand SelectCommand
        {
            get
            {
                return selectCommand;
            }
        }

        public ICommand PrivacyCommand
        {
            get { return privacyCommand; }
        }

        public ICommand DeleteCommand
        {
            get { return deleteCommand; }
        }

        public ICommand UploadCommand
        {
            get
            {
                return uploadCommand;
            }
        }

        public ICommand ShareCommand
        {
            get
            {
                return shareCommand;
            }
        }

        public ICommand MoveToMoviesCommand
        {
            get
            {
                return moveToMoviesCommand;
            }
        }

        public bool NoVideos
        {
            get { return noVideos; }
            set
            {
                noVideos = value;
                RaisePropertyChanged("NoVideos");
            }
        }

        /// <summary>
        /// IsBusy is raised before loading starts and is cleared only at the end of
        /// GetLocalVideosAsync.
        /// </summary>
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            base.OnNavigatedTo(e, dictionary);
            IsBusy = true;
            await GetLocalVideosAsync();
        }

        public override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        private void NewVideoCommandExecute()
        {
            navService.NavigateToRecorder(false);
        }

        /// <summary>
        /// Every element must be a LocalVideoViewModel, because the foreach casts each one; of
        /// those, only items whose Selected flag is true are deleted.
        /// </summary>
        private async void DeleteCommandExecute(IList<object> elems)
        {
            var collection = new List<LocalVideoViewModel>();

            foreach (LocalVideoViewModel video in elems)
            {
                if (video.Selected)
                    collection.Add(video);
            }

            // Each video leaves the visible list before its DeleteAsync runs, and the deletions
            // are awaited one after another; for example, deleting 3 of 5 videos leaves 2, so
            // NoVideos becomes false.
            foreach (var localVideoViewModel in collection)
            {
                videos.Remove(localVideoViewModel);
                await localVideoViewModel.DeleteAsync();
            }

            collection.Clear();

            IsSelectionEnabled = false;
            NoVideos = videos.Count == 0;
        }

        private void SelectCommandExecute()
        {
            IsSelectionEnabled = true;
        }

        /// <summary>
        /// Unlike delete, this ignores Selected and uploads every item passed in; each UploadAsync
        /// finishes before the next one starts.
        /// </summary>
        private async void UploadCommandExecute(IList<object> elems)
        {
            var collection = new List<LocalVideoViewModel>();

            foreach (LocalVideoViewModel video in elems)
            {
                collection.Add(video);
            }

            foreach (var localVideoViewModel in collection)
            {
                await localVideoViewModel.UploadAsync();
            }

            collection.Clear();

            IsSelectionEnabled = false;
        }

        /// <summary>
        /// Like upload, this acts on every item passed in, whatever its Selected flag.
        /// </summary>
        private async void PrivacyCommandExecute(IList<object> elems)
        {
            var collection = new List<LocalVideoViewModel>();
            foreach (LocalVideoViewModel video in elems)
            {
                collection.Add(video);
            }

            // Each video switches to the opposite privacy, as the upload details page's button
            // does: Public becomes Private and any other level Public.
            foreach (var localVideoViewModel in collection)
            {
                localVideoViewModel.PrivacyLevel = localVideoViewModel.PrivacyLevel == PrivacyLevel.Public
                    ? PrivacyLevel.Private : PrivacyLevel.Public;
            }

            collection.Clear();
            IsSelectionEnabled = false;
        }


        /// <summary>
        /// Does nothing for null, for an item that is not a LocalVideoViewModel, or for a video
        /// with no UploadedCut; otherwise it shares the Id of the uploaded cut.
        /// </summary>
        private void ShareCommandExecute(object video)
        {
            if (video == null)
                return;

            var localVideo = video as LocalVideoViewModel;
            if (localVideo != null && localVideo.UploadedCut != null)
            {
                sysService.ShareVideoUrl(localVideo.UploadedCut.Id);
            }
        }

        /// <summary>
        /// Navigates to the main hub and only then calls RemoveHistory; nothing happens when
        /// navService is null.
        /// </summary>
        private void MoveToMoviesCommandExecute()
        {
            if (navService != null)
            {
                navService.NavigateToMainHubPage();
                navService.RemoveHistory();
            }
        }

        private async Task GetLocalVideosAsync()
        {
            // Clearing first keeps repeated navigations from listing the same files twice.
            Videos.Clear();

            // Each user's videos live in a folder named after the current user card Id, which is
            // created if it is missing, and every file in it is offered to GetVideo.
            var videosFolder = await ApplicationData.Current.LocalFolder.CreateFolderAsync(TelnezoClientFactory.CurrentUserCard.Id, CreationCollisionOption.OpenIfExists);
            var visualFiles = await videosFolder.GetFilesAsync();

            foreach (var file in visualFiles)
            {
                await GetVideo(file);
            }

            // Camera-roll files are listed only when the cache holds an UploadStateItem keyed by a
            // hash of the file's path. Any exception in this block is swallowed, and the videos
            // already added stay in the list.
            try
            {
                var savedVideosLibrary = KnownFolders.CameraRoll;
                var savedFiles = await savedVideosLibrary.GetFilesAsync();
                foreach (var file in savedFiles)
                {
                    string fileName = file.Path.HashString();
                    var cachedItem = await IsolatedStorageCacheProvider.Get<UploadStateItem>(fileName);

                    if (cachedItem == null)
                        continue;

                    await GetVideo(file);
                }
            }
            catch
            {
            }

            // Set only after both sources are read, so the empty state and the busy indicator
            // reflect the full scan.
            NoVideos = videos.Count == 0;
            IsBusy = false;
        }

        private async Task GetVideo(StorageFile file)
        {
            // Skips files whose name does not end with the configured video extension; EndsWith
            // with one string argument compares case-sensitively.
            if (!file.Name.EndsWith(AppResources.VideoExtension))
                return;

            var video = await cacheVideosService.CreateVideoAsync(file, double.NaN, double.NaN);

            if (video == null)
                return;

            // A video in state "Completed" with no UploadedCut is deleted rather than listed.
            if (video.State == "Completed" && video.UploadedCut == null)
            {
                await video.DeleteAsync();
                return;
            }

            // A MinValue OriginalDateTime counts as unset, so the file's creation time is used
            // instead before it is turned into relative text.
            video.DateTime = video.ConvertToRelativeTime(video.OriginalDateTime == DateTime.MinValue
                ? file.DateCreated.DateTime
                : video.OriginalDateTime);

            // The video is added before its address lookup, so it appears at once; the lookup runs
            // only when Location is empty or whitespace.
            videos.Add(video);

            if (String.IsNullOrWhiteSpace(video.Location))
            {
                await video.ResolveCivicAddress();
            }
        }

        /// <summary>
        /// While selecting, the back key only leaves selection mode and cancels the navigation;
        /// otherwise the navigation goes ahead unchanged.
        /// </summary>
        public override void OnBackKeyPress(CancelEventArgs e)
        {
            if (IsSelectionEnabled)
            {
                IsSelectionEnabled = false;
                e.Cancel = true;
            }
        }
    }
}
