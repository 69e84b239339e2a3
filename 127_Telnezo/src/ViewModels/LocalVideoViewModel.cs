/*
 * Tracks one locally stored video through upload and keeps its progress in an isolated storage
 * cache record, keyed by a hash of the file path, so a later session resumes from the saved state.
 * InitializeAsync has to run first: it loads or creates that record, restores the editable fields
 * from it, polls the server while an uploaded source still lacks its "autocut" operation, loads
 * the thumbnail, and subscribes to upload progress messages. UploadAsync starts a source on the
 * server and then sends the file through the UploadManager, using a cancellation token that the
 * pause command cancels; on success it moves the record to Uploaded. UploadVideoUploadState turns
 * the record into the displayed State text and byte counts, and for Uploaded it polls once a
 * minute until the cut exists, then marks the record Completed. Several property setters write
 * their value into the record and save it in the background.
 */
using System;
using Telnezo.Api;
using Telnezo.Common.Model;
using Telnezo.ViewModels.Base;
using Windows.Storage;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Api.Model;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Telnezo.Api.Messages;
using Telnezo.Common.ServicesDefinition;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Dispatcher;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Services.Location;
using WinPfxLocation = Windows.Devices.Geolocation;
using System.Device.Location;
using System.Windows.Media.Imaging;
using Telnezo.Common.Controllers;
using Telnezo.Services.MixPanel;
using System.Windows;
using Telnezo.Api.Cache;
using Microsoft.Phone.Controls;
using Telnezo.Common.Services;
using Telnezo.Services.Videos;
using Telnezo.Messages;
using System.Windows.Input;
using Telnezo.Common.ViewModels;
using System.IO;
using System.Linq;
using Telnezo.Common.DataSource.Cache;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using Windows.Storage.FileProperties;
using Telnezo.Api.Response;
using System.Collections.Generic;

namespace Telnezo.ViewModels
{
    public class LocalVideoViewModel : VideoViewModel
    {
        #region fields

        /// <summary>
        /// Thresholds in minutes for ConvertToRelativeTime; DAY is 24 × 60 = 1440.
        /// </summary>
        private const double MINUTE = 1;
        private const double HOUR = 60;
        private const double DAY = 1440;
        private DelegateCommand playCommand;
        private DelegateCommand uploadCommand;
        private DelegateCommand pauseCommand;
        private INavigationService navService;
        private ILocationService locationService;
        private IDispatcherService dispatcherService;
        private IMixpanelService mixService;
        /// <summary>
        /// Created in InitializeAsync. StartSource and the location fallbacks use it, so uploading
        /// needs InitializeAsync to have run first.
        /// </summary>
        private UploadManager uploadManager;

        private BitmapImage thumbnailImage;

        /// <summary>
        /// BytesUploaded and TotalBytes both feed UploadedRatio, and both are also copied into the
        /// persisted record.
        /// </summary>
        private ulong bytesUploaded;

        private ulong totalBytes;

        private string state;

        private bool selected;

        private int peopleFilming;
        /// <summary>
        /// For a camera roll video this is the video file itself; for other videos it is a separate
        /// thumbnail file next to the video. DeleteAsync uses it to remove that separate file.
        /// </summary>
        private StorageFile thumbnailFile;

        private double latitude;

        private double longitude;
        /// <summary>
        /// The persisted upload record. It stays null until InitializeAsync loads or creates it.
        /// The PrivacyLevel, Filter and Comments setters write into it, so they need it to exist.
        /// </summary>
        private UploadStateItem uploadState;
        /// <summary>
        /// Cache key for the record, derived from Model.Path, so the same file maps to the same
        /// saved record in every session.
        /// </summary>
        private string hash;
        private DateTime originalDateTime;
        /// <summary>
        /// The source returned by StartSource. Both polling loops pass it to GetSourceLinkAsync to
        /// check for the autocut operation.
        /// </summary>
        private Api.Model.StartSource source;

        private Cut uploadedCut;
        /// <summary>
        /// A new instance is created for each UploadAsync attempt, so a pause cancels only the
        /// attempt that is currently running.
        /// </summary>
        private System.Threading.CancellationTokenSource cancelSource;
        /// <summary>
        /// True while an autocut polling loop runs. UploadVideoUploadState checks it so that a
        /// refresh during polling does not start a second loop.
        /// </summary>
        private bool isPolling;

        #endregion fields

        #region commands

        public ICommand PlayCommand
        {
            get { return playCommand; }
        }

        public ICommand UploadCommand
        {
            get { return uploadCommand; }
        }
        public ICommand PauseCommand
        {
            get { return pauseCommand; }
        }

        /// <summary>
        /// It opens the full screen player.
        /// </summary>
        private void PlayCommandExecute()
        {
            // While the video is uploading, playback is refused and a message is shown instead of
            // opening the player.
            if (uploadState.VideoUploadState != VideoUploadState.Uploading)
            {
                if (navService != null)
                {
                    navService.NavigateToVideoPlayer(Model, true);
                }
            }
            else
            {
                MessageBox.Show(Resources.AppResources.UploadingVideoText);
            }
        }

        /// <summary>
        /// It starts or resumes the upload process.
        /// </summary>
        private async void UploadCommandExecute()
        {
            // Only a video that has not started (None) or has failed (Error) can start an upload;
            // in the Uploading, Uploaded and Completed states the command does nothing. VideoState
            // reports None when no record exists.
            if (this.VideoState == VideoUploadState.None || this.VideoState == VideoUploadState.Error)
            {
                await UploadAsync();
            }
        }

        /// <summary>
        /// It stops the upload process.
        /// </summary>
        private void PauseCommandExecute()
        {
            // Pausing cancels the running transfer, returns the record to None, refreshes the
            // display and saves the record. A later upload command therefore goes through
            // UploadAsync again, which calls StartSource anew.
            if (this.VideoState == VideoUploadState.Uploading &&
                 this.cancelSource != null)
            {
                // If the upload manager throws OperationCanceledException after this, UploadAsync
                // catches and ignores it, so the None state written below stays in place.
                this.cancelSource.Cancel();
                this.State = Resources.AppResources.VideoStatePendingUpload;
                uploadState.VideoUploadState = VideoUploadState.None;
                this.uploadState.IsUploading = false;
                this.UploadVideoUploadState(this.uploadState);
            }
        }

        #endregion commands

        #region Props

        public VideoUploadState VideoState
        {
            get
            {
                // With no record yet, None is reported, so the upload command accepts a fresh
                // item.
                return this.uploadState != null ? uploadState.VideoUploadState : VideoUploadState.None;
            }
        }

        #endregion

        #region constructors

        /// <summary>
        /// This constructor leaves every service and command unset.
        /// </summary>
        public LocalVideoViewModel()
        {
        }
        /// <summary>
        /// Upload view model model constructor.
        /// </summary>
        /// <param name="model">Video model to be uploaded.</param>
        public LocalVideoViewModel(VideoModel model, INavigationService navService,
            ILocationService locationService, IDispatcherService dispatcherService, IMixpanelService mixService)
            : base(model)
        {
            this.navService = navService;
            this.locationService = locationService;
            this.dispatcherService = dispatcherService;
            this.mixService = mixService;

            this.selected = false;
            this.peopleFilming = model.Filming;

            this.playCommand = new DelegateCommand(PlayCommandExecute);
            this.uploadCommand = new DelegateCommand(UploadCommandExecute);
            this.pauseCommand = new DelegateCommand(PauseCommandExecute);
        }

        #endregion constructors

        #region Regular Props

        /// <summary>
        /// Current user thumbnail image.
        /// </summary>
        public string CurrentUserImage
        {
            get
            {
                return TelnezoClientFactory.CurrentUserCard.LargeAvatarUrl;
            }
        }

        /// <summary>
        /// A flag that indicates the item has been selected by the user.
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                RaisePropertyChanged("Selected");
            }
        }

        public Cut UploadedCut
        {
            get { return uploadedCut; }
        }

        /// <summary>
        /// Latitude of the location where the video was recorded.
        /// </summary>
        public double Latitude
        {
            get { return latitude; }
            set
            {
                latitude = value;
                // During InitializeAsync's first run the coordinates are set before the record
                // exists, so only the field changes; the new record then copies the values from
                // the properties.
                if (this.uploadState != null)
                {
                    uploadState.Latitude = value;
                    // UpdateState does not wait for the save, so the setter returns before the
                    // cache write finishes.
                    this.UpdateState();
                }
                RaisePropertyChanged("Latitude");
            }
        }

        /// <summary>
        /// Longitude of the location where the video was recorded.
        /// </summary>
        public double Longitude
        {
            get { return longitude; }
            set
            {
                longitude = value;
                if (this.uploadState != null)
                {
                    uploadState.Longitude = value;
                    this.UpdateState();
                }
                RaisePropertyChanged("Longitude");
            }
        }

        public override Api.PrivacyLevel PrivacyLevel
        {
            get
            {
                return base.PrivacyLevel;
            }
            set
            {
                base.PrivacyLevel = value;
                // The enum is stored as an int in the record. InitializeAsync casts it back when
                // restoring.
                this.uploadState.PrivacyLevel = (int)value;
                this.UpdateState();
            }
        }

        public override string Filter
        {
            get
            {
                return base.Filter;
            }
            set
            {
                base.Filter = value;
                this.uploadState.Filter = value;
                this.UpdateState();
            }
        }

        public DateTime OriginalDateTime
        {
            get
            {
                // The getter reads the persisted record rather than the backing field, so it needs
                // the record to exist.
                return this.uploadState.OriginalDateTicks;
            }
            set
            {
                originalDateTime = value;
                this.RaisePropertyChanged("OriginalDateTime");
                if (this.uploadState != null)
                {
                    this.uploadState.OriginalDateTicks = value;
                }
                this.UpdateState();
            }
        }

        public override string Comments
        {
            get
            {
                return base.Comments;
            }
            internal set
            {
                base.Comments = value;
                this.uploadState.Comment = value;
                this.UpdateState();
            }
        }

        /// <summary>
        /// Thumbnail image of the video extracted from the source.
        /// </summary>
        public BitmapImage ThumbnailImage
        {
            get { return thumbnailImage; }
            private set
            {
                thumbnailImage = value;
                RaisePropertyChanged("ThumbnailImage");
            }
        }

        public string PeopleFilmingShortText
        {
            get
            {
                // Both texts insert the filming count that the constructor copied from the model
                // into a localized format string.
                return String.Format(Resources.AppResources.CounterStringFormat, this.peopleFilming.ToString());
            }
        }

        public string PeopleFilminglongText
        {
            get
            {
                return String.Format(Resources.AppResources.PeopleFilmedText, this.peopleFilming.ToString());
            }
        }

        #endregion Regular Props

        /// <summary>
        /// Loads or creates the persisted record and restores this view from it. A NaN latitude or
        /// longitude means the position is unknown, and the upload manager's position is used
        /// instead when it has one. When the saved state is Uploaded, awaiting this method can take
        /// minutes or longer, because it keeps polling until the cut is ready before it loads the
        /// thumbnail and registers for progress messages.
        /// </summary>
        public async Task InitializeAsync(double latitude, double longitude)
        {
            this.hash = ExtensionMethods.HashString(this.Model.Path);
            this.uploadManager = new UploadManager(TelnezoClientFactory.Client);

            // Null means nothing was saved for this path, so the item is treated as a new video.
            this.uploadState = await IsolatedStorageCacheProvider.Get<UploadStateItem>(this.hash);
            if (this.uploadState == null)
            {
                if (!double.IsNaN(latitude))
                {
                    this.Latitude = latitude;
                }
                else
                {
                    if (this.uploadManager.IsLocationAvailable)
                    {
                        this.Latitude = this.uploadManager.Latitude;
                    }
                }

                if (!double.IsNaN(longitude))
                {
                    this.Longitude = longitude;
                }
                else
                {
                    if (this.uploadManager.IsLocationAvailable)
                    {
                        this.Longitude = this.uploadManager.Longitude;
                    }
                }

                this.State = Telnezo.Resources.AppResources.VideoStatePendingUpload;
                // OriginalDateTicks and Location are not set here; the lines after this read them
                // back from the new record.
                this.uploadState = new UploadStateItem()
                {
                    VideoUploadState = VideoUploadState.None,
                    Comment = this.Comments,
                    Duration = this.Duration,
                    FileName = this.Name,
                    PrivacyLevel = (int)this.PrivacyLevel,
                    Tags = this.Tags.ToList(),
                    Filter = this.Filter,
                    Latitude = this.Latitude,
                    Longitude = longitude
                };
                this.Location = this.uploadState.Location;
                await this.UpdateStateAsync();
            }
            else
            {
                // Any state other than Completed or Uploaded can still be edited or uploaded, so
                // the user's fields are restored from the record.
                if (this.uploadState.VideoUploadState != VideoUploadState.Completed &&
                    this.uploadState.VideoUploadState != VideoUploadState.Uploaded)
                {
                    this.PrivacyLevel = (Api.PrivacyLevel)this.uploadState.PrivacyLevel;
                    // A record still marked IsUploading while Uploading or Error was cut short in
                    // an earlier session. It is reset to None so the user can start it again;
                    // nothing resumes it automatically.
                    if (this.uploadState.IsUploading &&
                        (this.uploadState.VideoUploadState == VideoUploadState.Uploading ||
                         this.uploadState.VideoUploadState == VideoUploadState.Error))
                    {
                        this.uploadState.VideoUploadState = VideoUploadState.None;
                    }
                    // Each of these setters writes the value back into the record and starts a
                    // save, so restoring also re-saves the record.
                    this.Latitude = this.uploadState.Latitude;
                    this.Longitude = this.uploadState.Longitude;
                    this.Location = this.uploadState.Location;
                    this.Filter = this.uploadState.Filter;
                    this.Comments = this.uploadState.Comment;
                    this.Tags = new ObservableCollection<string>(this.uploadState.Tags);
                    this.uploadState.IsUploading = false;
                }
                else
                {
                    // A Completed record needs nothing here; the UploadVideoUploadState call below
                    // fetches its clip.
                    if (this.uploadState.VideoUploadState == VideoUploadState.Uploaded)
                    {
                        // The source started by the upload is kept in the saved state, so a later
                        // session polls it too.
                        this.source = this.uploadState.Source;
                        var sourceTask = await TelnezoClient.Instance.GetSourceLinkAsync(this.source);
                        var source = sourceTask;

                        this.isPolling = true;
                        // Each pass waits one minute (60000 ms) and then fetches the source again,
                        // until its operations contain the "autocut" key.
                        while (!source.Operations.Keys.Contains("autocut"))
                        {
                            try
                            {
                                await Task.Delay(60000);
                                source = await TelnezoClient.Instance.GetSourceLinkAsync(this.source);

                                if (source.Operations.Keys.Contains("autocut"))
                                {
                                    var uploadedCutTask = await TelnezoClient.Instance.GetMovieInfoAsync(source.Operations["autocut"]);
                                    var uploadedCut = uploadedCutTask;
                                    // Once the cut exists, it is stored, the record becomes
                                    // Completed and is saved, and UploadCompletedMessage is
                                    // broadcast. The loop in UploadVideoUploadState does the same
                                    // steps but sends no such message.
                                    this.uploadedCut = uploadedCut.Value;
                                    this.uploadState.VideoUploadState = VideoUploadState.Completed;
                                    this.State = Telnezo.Resources.AppResources.VideoStateCompleted;

                                    await this.UpdateStateAsync();

                                    Messenger.Default.Send(new UploadCompletedMessage(uploadedCut.Value));
                                }
                            }
                            catch (Exception)
                            {
                                // After a failed request the source keeps its last value, and the
                                // loop tries again after the next delay.
                                this.UploadVideoUploadState(this.uploadState);
                            }
                        }
                        this.isPolling = false;
                    }
                }
            }
            // Shows the state text and byte counts that match the record.
            this.UploadVideoUploadState(this.uploadState);
            var resourceService = VMLocator.Instance.Resolve<IResourcesService>();

            // For a new record this reads the default date that the record was created with;
            // GetThumbnail below may replace it for camera roll videos.
            this.OriginalDateTime = this.uploadState.OriginalDateTicks;
            this.DateTime = this.ConvertToRelativeTime(this.OriginalDateTime);

            // This must come after the record exists, because the camera roll branch writes
            // coordinates and location into it.
            await this.GetThumbnail();

            // Progress messages reach this item only from here on. DeleteAsync removes the
            // registration.
            Messenger.Default.Register<ProgressUploadMessage>(this, OnProgressUploadMessage);
        }

        /// <summary>
        /// Builds the list thumbnail in one of two ways. A path outside the camera roll folder uses
        /// a separate image file, named as the video path followed by the thumbnail extension text.
        /// A camera roll video uses the system thumbnail of the video file itself, and also takes
        /// its date and location from the file and the device. Any failure leaves ThumbnailImage
        /// null.
        /// </summary>
        private async Task GetThumbnail()
        {
            string thumbnailPath;
            Stream stream;
            string originalThumbnailPath;
            StorageItemThumbnail item;
            // This is a plain substring test of the path against the camera roll folder's name.
            if (!this.Model.Path.Contains(KnownFolders.CameraRoll.Name))
            {
                thumbnailPath = string.Format("{0}{1}", this.Model.Path,
                    Resources.AppResources.VideoThumbnailExtension);
                try
                {
                    this.thumbnailFile = await StorageFile.GetFileFromPathAsync(thumbnailPath);

                    stream = await this.thumbnailFile.OpenStreamForReadAsync();
                    this.ThumbnailImage = new BitmapImage();
                    this.ThumbnailImage.SetSource(stream);
                }
                catch (Exception)
                {
                    this.ThumbnailImage = null;
                }
            }

            else
            {
                originalThumbnailPath = string.Format("{0}", this.Model.Path);

                try
                {

                    this.thumbnailFile = await StorageFile.GetFileFromPathAsync(originalThumbnailPath);

                    item = await this.thumbnailFile.GetThumbnailAsync(ThumbnailMode.ListView);

                    var ms = item.GetInputStreamAt(0);
                    this.ThumbnailImage = new BitmapImage();
                    this.ThumbnailImage.SetSource(ms.AsStreamForRead());

                    // The file's creation time in UTC replaces the date read from the record, and
                    // the relative text is rebuilt from it.
                    this.OriginalDateTime = this.thumbnailFile.DateCreated.UtcDateTime;
                    this.DateTime = this.ConvertToRelativeTime(this.OriginalDateTime);

                    // Setting NaN through the properties also writes NaN into the record, so
                    // ResolveCivicAddress asks the location service for the current position.
                    this.Latitude = double.NaN;
                    this.Longitude = double.NaN;

                    await this.ResolveCivicAddress();

                    // The resolved values are assigned to the fields directly, so no property
                    // change is raised and no extra save happens.
                    this.latitude = this.uploadState.Latitude;
                    this.longitude = this.uploadState.Longitude;

                }
                catch (Exception)
                {
                    this.ThumbnailImage = null;
                }
            }
        }

        /// <summary>
        /// Calculates the relative time from the original date taken in text.
        /// </summary>
        /// <param name="date">Date taken of the video.</param>
        /// <returns>string with the formatted date taken.</returns>
        public string ConvertToRelativeTime(DateTime date)
        {
            StringBuilder sBuilder = new StringBuilder();

            DateTime dateNow = System.DateTime.Now.ToUniversalTime();

            double minutes = dateNow.Subtract(date.ToUniversalTime()).TotalMinutes;

            if (minutes < MINUTE)
            {
                sBuilder.AppendFormat(Resources.AppResources.RelativeTimeJustNow);
            }
            else if (minutes < HOUR)
            {
                sBuilder.AppendFormat(Resources.AppResources.RelativeTimeMinutesAgo, (int)minutes);
            }
            else if (minutes < DAY)
            {
                sBuilder.AppendFormat(Resources.AppResources.RelativeTimeHoursAgo, (int)(minutes / HOUR));
            }
            else
            {
                // The day and month come from the date as passed in, not from its UTC conversion.
                sBuilder.AppendFormat(Resources.AppResources.RelativeTimeDate, date.Day, DateTimeFormatInfo.CurrentInfo.GetAbbreviatedMonthName(date.Month).ToLowerInvariant().TrimEnd('.'));
            }
            return sBuilder.ToString();
        }

        /// <summary>
        /// Progress messages for every upload reach every registered item; only the one whose
        /// record file name matches the message Id takes the counts. The work runs through the
        /// dispatcher because the properties it sets are bound to the UI.
        /// </summary>
        private void OnProgressUploadMessage(ProgressUploadMessage value)
        {
            dispatcherService.CallDispatcher(async () =>
            {
                if (this.uploadManager != null)
                {
                    if (value.Id == this.uploadState.FileName)
                    {
                        this.TotalBytes = value.Content.Maximun;
                        this.BytesUploaded = value.Content.Current;

                        this.uploadState.TotalBytes = this.TotalBytes;
                        this.uploadState.BytesUploaded = this.BytesUploaded;

                        await this.UpdateStateAsync();
                    }
                }
            });
        }

        /// <summary>
        /// An async void wrapper, so property setters can start a save without awaiting it.
        /// </summary>
        private async void UpdateState()
        {
            await this.UpdateStateAsync();
        }

        /// <summary>
        /// Writes the whole record under the path hash, so the next InitializeAsync finds it.
        /// </summary>
        private Task UpdateStateAsync()
        {
            return IsolatedStorageCacheProvider.Add<UploadStateItem>(this.hash, this.uploadState);
        }
        /// <summary>
        /// This method is async void, so callers go on before the clip fetch or the polling loop
        /// below finishes. For example, UploadAsync calls SaveVideoState right after calling it.
        /// </summary>
        public async void UploadVideoUploadState(UploadStateItem uploadState)
        {
            this.TotalBytes = uploadState.TotalBytes;
            this.BytesUploaded = uploadState.BytesUploaded;

            switch (uploadState.VideoUploadState)
            {
                case VideoUploadState.None:
                    this.State = Telnezo.Resources.AppResources.VideoStatePendingUpload;
                    // A zero total is replaced with ulong.MaxValue, so UploadedRatio divides by
                    // that huge number and shows almost no progress.
                    if (this.TotalBytes == 0)
                    {
                        this.TotalBytes = ulong.MaxValue;
                    }
                    break;
                case VideoUploadState.Error:
                    this.State = Telnezo.Resources.AppResources.VideoStateError;
                    break;
                case VideoUploadState.Completed:
                    this.State = Telnezo.Resources.AppResources.VideoStateCompleted;
                    // For a finished video, a clip is fetched for the stored VideoId to fill
                    // UploadedCut. If the result is null or unsuccessful, the previous value is
                    // kept.
                    if (!string.IsNullOrEmpty(this.uploadState.VideoId))
                    {
                        var client = TelnezoClientFactory.Client;

                        var task = await client.GetRandomClipAsync(this.uploadState.VideoId);
                        var info = task;
                        if (info != null && info.IsSuccess)
                        {
                            this.uploadedCut = info.Value;
                        }
                    }
                    break;
                case VideoUploadState.Uploading:
                    this.State = Telnezo.Resources.AppResources.VideoStateUploading;
                    break;
                case VideoUploadState.Uploaded:
                    this.State = Telnezo.Resources.AppResources.VideoStatePublished;
                    // While a loop already polls, as when its failed request refreshes the display
                    // here, only the display is refreshed, so one loop polls at a time.
                    if (!string.IsNullOrEmpty(this.uploadState.VideoId) && !this.isPolling)
                    {
                        // This uses the source field, which UploadAsync or InitializeAsync's
                        // Uploaded branch sets before this call.
                        var sourceTask = await TelnezoClient.Instance.GetSourceLinkAsync(this.source);
                        var source = sourceTask;

                        this.isPolling = true;
                        while (!source.Operations.Keys.Contains("autocut"))
                        {
                            try
                            {
                                await Task.Delay(60000);
                                source = await TelnezoClient.Instance.GetSourceLinkAsync(this.source);

                                if (source.Operations.Keys.Contains("autocut"))
                                {
                                    var uploadedCutTask = await TelnezoClient.Instance.GetMovieInfoAsync(source.Operations["autocut"]);
                                    var uploadedCut = uploadedCutTask;
                                    this.uploadedCut = uploadedCut.Value;
                                    // The cut is stored and the record becomes Completed and is
                                    // saved, but no UploadCompletedMessage is sent from this loop.
                                    this.uploadState.VideoUploadState = VideoUploadState.Completed;
                                    this.State = Telnezo.Resources.AppResources.VideoStateCompleted;

                                    await this.UpdateStateAsync();
                                }
                            }
                            catch (Exception)
                            {
                                this.UploadVideoUploadState(this.uploadState);
                            }
                        }
                        this.isPolling = false;
                    }
                    break;
                default:
                    break;
            }
        }

        public ulong BytesUploaded
        {
            get { return bytesUploaded; }
            internal set
            {
                bytesUploaded = value;
                RaisePropertyChanged("BytesUploaded");
                // Both byte setters also raise UploadedRatio, because its value is derived from
                // both counts.
                RaisePropertyChanged("UploadedRatio");
            }
        }

        public ulong TotalBytes
        {
            get { return totalBytes; }
            internal set
            {
                totalBytes = value;
                RaisePropertyChanged("TotalBytes");
                RaisePropertyChanged("UploadedRatio");
            }
        }

        public float UploadedRatio
        {
            get
            {
                // A zero total returns 0 instead of dividing. For example, 5,000,000 of 20,000,000
                // bytes gives 0.25.
                if (totalBytes <= 0)
                {
                    return 0;
                }
                else
                {
                    return (float)bytesUploaded / (float)totalBytes;
                }
            }
        }

        public string State
        {
            get { return state; }
            set
            {
                state = value;
                RaisePropertyChanged("State");
            }
        }

        /// <summary>
        /// Performs an asyncronous file delete with the Async/Await pattern.
        /// </summary>
        public async Task DeleteAsync()
        {
            // Deletes the video, then its separate thumbnail, removes this item from the videos
            // service list, deletes the cached record and stops listening for progress. An
            // exception at any step ends the method silently, and the later steps are not done.
            try
            {
                StorageFile file = null;
                file = await StorageFile.GetFileFromPathAsync(this.Model.Path);

                if (file != null)
                {
                    await file.DeleteAsync();
                }
                // A camera roll video's thumbnail file is the video itself, deleted just above.
                if (this.thumbnailFile != null && this.thumbnailFile.Path != this.Model.Path)
                {
                    await this.thumbnailFile.DeleteAsync();
                }
                var videosSvc = VMLocator.Instance.Resolve<IVideosService>();
                videosSvc.Videos.Remove(this);
                IsolatedStorageCacheProvider.Delete(this.hash);
                Messenger.Default.Unregister<ProgressUploadMessage>(this, OnProgressUploadMessage);
            }
            catch (Exception)
            {
            }
        }


        public async Task SaveVideoState()
        {
            try
            {
                this.IsBusy = true;
                // Before the upload finishes, the record takes the current editable fields; it is
                // created first if it is missing.
                if (this.uploadState == null ||
                    this.uploadState.VideoUploadState != VideoUploadState.Uploaded)
                {
                    if (this.uploadState == null)
                    {
                        this.uploadState = new UploadStateItem()
                        {
                            VideoUploadState = VideoUploadState.None,
                            Comment = this.Comments,
                            Duration = this.Duration,
                            FileName = this.Name,
                            PrivacyLevel = (int)this.PrivacyLevel,
                            OriginalDateTicks = this.OriginalDateTime,
                            Tags = this.Tags.ToList(),
                            Latitude = Latitude,
                            Longitude = Longitude,
                            Filter = this.Filter,
                            Location = this.Location
                        };
                    }
                    else
                    {
                        this.uploadState.Latitude = this.Latitude;
                        this.uploadState.Longitude = this.Longitude;
                        this.uploadState.Tags = this.Tags.ToList();
                        this.uploadState.Comment = this.Comments;
                        this.uploadState.Filter = this.Filter;
                        this.uploadState.Location = this.Location;
                    }
                    // A blank location is resolved from the coordinates before the record is
                    // saved.
                    if (string.IsNullOrWhiteSpace(this.uploadState.Location))
                    {
                        await this.ResolveCivicAddress();
                    }
                    await this.UpdateStateAsync();
                }
                else
                {
                    if (this.uploadState != null &&
                        this.uploadState.VideoUploadState == VideoUploadState.Uploaded)
                    {
                        // For an Uploaded record the editable fields are not copied in; the stored
                        // record is written as it is.
                        await this.UpdateStateAsync();
                    }
                }
            }
            catch
            {
            }
            // IsBusy is cleared even after a swallowed exception, because this line is outside the
            // try.
            this.IsBusy = false;
        }

        /// <summary>
        /// Upload an asyncronous file.
        /// </summary>
        public async Task UploadAsync()
        {
            try
            {
                // A new token source is created for each attempt, so a pause cancels only this
                // attempt.
                this.cancelSource = new System.Threading.CancellationTokenSource();
                this.IsBusy = true;
                this.Duration = 1f;
                if (this.uploadState == null)
                {
                    this.uploadState = new UploadStateItem()
                    {
                        VideoUploadState = VideoUploadState.None,
                        Comment = this.Comments,
                        Duration = this.Duration,
                        FileName = this.Name,
                        PrivacyLevel = (int)this.PrivacyLevel,
                        OriginalDateTicks = this.OriginalDateTime,
                        Filter = this.Filter,
                        Tags = this.Tags.ToList(),
                        Latitude = this.Latitude,
                        Longitude = this.Longitude
                    };
                }
                // Only None or Error starts a transfer; in any other state the method just sets
                // and clears IsBusy.
                if (uploadState.VideoUploadState == VideoUploadState.None ||
                    uploadState.VideoUploadState == VideoUploadState.Error)
                {
                    // IsUploading marks a transfer in progress. If the session ends before it is
                    // cleared, InitializeAsync resets the record to None next time.
                    this.uploadState.IsUploading = true;
                    this.uploadState.VideoUploadState = VideoUploadState.Uploading;
                    this.State = Telnezo.Resources.AppResources.VideoStateUploading;

                    // Missing coordinates are filled from the upload manager before the record is
                    // saved, because StartSource reads them from the record.
                    if (double.IsNaN(this.Latitude) || double.IsNaN(this.Longitude))
                    {
                        if (this.uploadManager.IsLocationAvailable)
                        {
                            this.Longitude = this.uploadManager.Longitude;
                            this.Latitude = this.uploadManager.Latitude;
                        }
                    }

                    // The Uploading state is saved before any network call.
                    await this.UpdateStateAsync();

                    // The server source has to exist before the file is sent. Its response
                    // supplies the VideoId and Source stored on success.
                    var response = await this.StartSource();
                    if (response.IsSuccess)
                    {
                        var file = await StorageFile.GetFileFromPathAsync(this.Model.Path);
                        // The only tag in this collection is the filter value; it is passed to the
                        // upload manager separately from the user's Tags.
                        var videoTags = new ObservableCollection<string>();
                        videoTags.Add(this.Filter);

                        try
                        {
                            if (await this.uploadManager.UploadFileForeground(file, this.Comments, this.Tags.AsEnumerable(),
                                this.PrivacyLevel, videoTags.AsEnumerable(), cancelSource))
                            {
                                // On success the record keeps the video id and source, which later
                                // Completed and Uploaded handling needs.
                                this.uploadState.VideoId = response.Value.Id;
                                this.uploadState.Source = response.Value;
                                this.uploadState.VideoUploadState = VideoUploadState.Uploaded;
                                this.State = Telnezo.Resources.AppResources.VideoStatePublished;
                                await this.mixService.SendEvent("Uploaded Source");

                                // The result of this call is not used.
                                await TelnezoClient.Instance.GetSourceLinkAsync(response.Value);
                                this.source = response.Value;

                                await this.UpdateStateAsync();

                                // This starts the autocut polling without waiting for it.
                                this.UploadVideoUploadState(this.uploadState);
                                // The record is Uploaded by now, so SaveVideoState only rewrites
                                // it.
                                await SaveVideoState();

                            }
                            else
                            {
                                // A false result marks the record Error and saves it, which lets
                                // the upload command retry.
                                this.State = Telnezo.Resources.AppResources.VideoStateError;
                                this.uploadState.VideoUploadState = VideoUploadState.Error;
                                await this.UpdateStateAsync();
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // If the token is cancelled, the process has been stopped by request. We can ignore the exception.
                        }
                    }
                    else
                    {
                        // If the source could not be started, the state becomes Error without a
                        // file transfer.
                        this.uploadState.VideoUploadState = VideoUploadState.Error;
                        this.State = Telnezo.Resources.AppResources.VideoStateError;
                    }
                }
            }
            catch (Exception)
            {
                // Any other failure clears IsUploading, marks the record Error and starts a
                // background save.
                this.uploadState.VideoUploadState = VideoUploadState.Error;
                this.uploadState.IsUploading = false;
                this.UpdateState();

                this.State = Telnezo.Resources.AppResources.VideoStateError;
            }
            this.IsBusy = false;
        }
        /// <summary>
        /// With a record present and location enabled, NaN coordinates are first filled from the
        /// current position. The coordinates are then turned into a city name, which is stored in
        /// the record and in Location and then saved. With location disabled, fixed coordinates and
        /// the unknown-location text are stored instead, and nothing is written to the cache here.
        /// </summary>
        public async Task ResolveCivicAddress()
        {
            if (this.uploadState != null && this.locationService.LocationEnabled)
            {
                if (double.IsNaN(this.uploadState.Latitude) || double.IsNaN(this.uploadState.Longitude))
                {
                    WinPfxLocation.Geoposition position = null;
                    try
                    {
                        // The two time spans passed are 5 minutes and 10 seconds. Any failure
                        // counts as no position, so the coordinates keep their NaN values.
                        position = await this.locationService.GetCurrentPosition(true, new TimeSpan(0, 5, 0), new TimeSpan(0, 0, 10));
                    }
                    catch (Exception)
                    {
                        position = null;
                    }
                    if (position != null)
                    {
                        this.uploadState.Latitude = position.Coordinate.Latitude;
                        this.uploadState.Longitude = position.Coordinate.Longitude;
                    }
                }
                GeoCoordinate coord = new GeoCoordinate(this.uploadState.Latitude, this.uploadState.Longitude);
                string civicAddress = await this.locationService.GetCityByGeocoordinates(coord);
                this.uploadState.Location = civicAddress;
                this.Location = civicAddress;
                await this.UpdateStateAsync();
            }
            else
            {
                this.uploadState.Latitude = 33.28462;
                this.uploadState.Longitude = -40.25391;
                this.uploadState.Location = Resources.AppResources.LocationUnknown;
                this.Location = Resources.AppResources.LocationUnknown;
            }
        }

        /// <summary>
        /// This is virtual and reads the coordinates from the record, not from the Latitude and
        /// Longitude properties, together with the video's Name and OriginalDateTime.
        /// </summary>
        public virtual async Task<StartSourceResponse> StartSource()
        {
            return await this.uploadManager.StartUpload(this.Name, this.OriginalDateTime, 
                this.uploadState.Latitude, this.uploadState.Longitude);
        }
    }
}
