/*
 * Runs a video-recording page. Navigating in starts the camera, and RecordCommand starts or stops
 * a clip. A 250 ms timer counts down the remaining time and stops the clip once one second or less
 * is left, then the finished file goes to the upload page. When location is on, a loop fetches the
 * current position and the nearby-users count every 3 s. A video record for the clip is created
 * with coordinates when the position is known at start, when it arrives later during recording, or
 * when recording stops. IsBusy marks a running clip, currentVideo holds the clip's record (null
 * until created), and canGetNearbies with nearbiesRun control the loop. Failures in setup, start
 * or stop are sent through the dispatcher, which shows a message box and navigates back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using Telnezo.Api;
using Telnezo.Api.Response;
using Telnezo.Api.Response.StatusCodes;
using Telnezo.Common;
using Telnezo.Common.Controllers;
using Telnezo.Common.Model;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.Configuration;
using Telnezo.Common.ServicesDefinition.Dispatcher;
using Telnezo.Common.ServicesDefinition.File;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.UIMessages;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Resources;
using Telnezo.Services.Capture;
using Telnezo.Services.Location;
using Telnezo.Services.MixPanel;
using Telnezo.Services.Recording;
using Telnezo.Services.Sound;
using Telnezo.Services.Timer;
using Telnezo.Services.Videos;
using Windows.Devices.Geolocation;
using Windows.Foundation;
using Windows.Phone.Media.Capture;

namespace Telnezo.ViewModels
{
    public class VMRecorderPage : VMBasePage
    {
        #region Attributes

        private const CameraQuality DEFAULTQUALITY = CameraQuality.LowQuality;
        private const string WAITINGCONFIRMATIONKEY = "WaitingCameraConfirmationKey";

        private readonly IVideosService videosService;
        private readonly ICameraCaptureService cameraService;
        private readonly IDispatcherService dispatcher;
        private readonly INavigationService navService;
        private readonly ISoundService soundService;
        private readonly IConfigurationService configurationService;
        private readonly ILocationService locationService;
        private readonly IMixpanelService mixService;
        private readonly IUIMessagesService messagesBoxService;
        private readonly ITimerService timerService;
        private readonly IIsolateStorageWrapper isolateStorageWrapper;
        /// <summary>
        /// Parsed once, when the type is first initialized. A resource value that is not an integer
        /// makes int.Parse throw at that point.
        /// </summary>
        private static readonly int MINIMUMSPACE = int.Parse(AppResources.MinimumSpace);
        /// <summary>
        /// Milliseconds to wait in OnBackKeyPress before the base back handling runs.
        /// </summary>
        private static readonly int STOPDELAY = int.Parse(AppResources.StopRecordDelay);
        /// <summary>
        /// Each tick subtracts this from VideoLength. With a 60 s limit, VideoLength reaches 1 s
        /// after 236 ticks (59 s), and the next tick stops the recording.
        /// </summary>
        private static readonly TimeSpan TIMERINTERVAL = new TimeSpan(0, 0, 0, 0, 250);
        /// <summary>
        /// Pause between nearby-user requests in the GetNearbies loop.
        /// </summary>
        private static readonly TimeSpan NEARBIESINTERVAL = new TimeSpan(0, 0, 3);
        private static readonly TimeSpan MINLENGTH = new TimeSpan(0, 0, 1);
        /// <summary>
        /// Set in the constructor from the user's capabilities. VideoLength is reset to this value
        /// at setup, at record start and on leaving.
        /// </summary>
        private TimeSpan MAXTIME { get; set; }

        /// <summary>
        /// Set when a stop is requested while VideoLength still equals MAXTIME, meaning no tick has
        /// run yet. The next timer tick then performs the stop.
        /// </summary>
        private bool isPendingToCancel = false;
        private VideoBrush videoRecorderBrush;
        private bool isError;
        /// <summary>
        /// True when the navigation parameters contain the viewfinder key. In that case
        /// StopRecording skips the move to the upload page.
        /// </summary>
        private bool fromViewfinder;

        private DelegateCommand recordCommand;
        private DelegateCommand<CameraQuality> changeQualityCommand;
        #endregion

        #region Properties
        private bool isFrontCamera;
        /// <summary>
        /// Setting this also pushes the orientation into the camera service, so the capture follows
        /// the page.
        /// </summary>
        public bool IsLandscapeLeft
        {
            get { return this.isLandscapeLeft; }
            set
            {
                this.isLandscapeLeft = value;
                this.cameraService.IsLandscapeLeft = value;
                this.RaisePropertyChanged("IsLandscapeLeft");
            }
        }

        /// <summary>
        /// Cleared while StartRecording or StopRecording is running. RecordCommandExecute ignores
        /// presses until it is set again.
        /// </summary>
        private bool canRecord = true;
        public bool CanRecord
        {
            get { return this.canRecord; }
            private set
            {
                this.canRecord = value;
                this.RaisePropertyChanged("CanRecord");
            }
        }

        private CameraQuality quality;
        private string nearby;
        public string Nearby
        {
            get { return this.nearby; }
            set
            {
                this.nearby = value;
                this.RaisePropertyChanged("Nearby");
            }
        }

        private bool settingsEnabled;
        public bool SettingsEnabled
        {
            get { return this.settingsEnabled; }
            set
            {
                this.settingsEnabled = value;
                this.RaisePropertyChanged("SettingsEnabled");
            }
        }

        private bool showNearby;
        public bool ShowNearbyInfo
        {
            get { return this.showNearby; }
            set
            {
                this.showNearby = value;
                this.RaisePropertyChanged("ShowNearbyInfo");
            }
        }

        /// <summary>
        /// The setter applies the new size to the camera and closes the settings panel. A null
        /// value throws when value.Size is read.
        /// </summary>
        public VideoFormatViewModel SelectedFormat
        {
            get { return this.selectedFormat; }
            set
            {
                this.selectedFormat = value;
                this.cameraService.UpdateCaptureSize(value.Size);
                this.SettingsEnabled = false;
                this.RaisePropertyChanged("SelectedFormat");
            }
        }

        public ObservableCollection<VideoFormatViewModel> SupportedFormats
        {
            get { return this.supportedFormats; }
        }

        /// <summary>
        /// Count of nearby users recording, taken from the last successful nearby poll. It is
        /// copied into VideoModel.Filming when a record is built.
        /// </summary>
        private int filming = 0;
        private bool isLandscapeLeft;

        private TimeSpan videoLength;
        public TimeSpan VideoLength
        {
            get { return this.videoLength; }
            set
            {
                this.videoLength = value;
                this.RaisePropertyChanged("VideoLength");
            }
        }

        /// <summary>
        /// Changing the camera closes the settings panel and starts a new camera setup without
        /// awaiting it.
        /// </summary>
        public bool IsFrontCamera
        {
            get { return this.isFrontCamera; }
            set
            {
                this.isFrontCamera = value;
                this.RaisePropertyChanged("IsFrontCamera");
                this.SettingsEnabled = false;
                this.InitializeVideoRecorderaAsync();
            }
        }

        public CameraQuality Quality
        {
            get { return this.quality; }
            private set
            {
                this.quality = value;
                this.RaisePropertyChanged("Quality");
            }
        }

        public VideoBrush VideoRecorderBrush
        {
            get { return this.videoRecorderBrush; }
            private set
            {
                this.videoRecorderBrush = value;
                this.RaisePropertyChanged("VideoRecorderBrush");
            }
        }

        public ICommand RecordCommand
        {
            get { return this.recordCommand; }
        }

        public bool IsError
        {
            get { return this.isError; }
            set
            {
                this.isError = value;
                this.RaisePropertyChanged("IsError");
            }
        }

        /// <summary>
        /// Reports Error when no camera service is present; otherwise it returns the service's own
        /// state.
        /// </summary>
        public CameraCaptureState State
        {
            get
            {
                if (this.cameraService == null)
                    return CameraCaptureState.Error;

                return this.cameraService.State;
            }
        }

        public bool IsFrontCameraAvailable
        {
            get
            {
                return this.cameraService.IsFrontCameraAvailable;
            }
        }

        /// <summary>
        /// The page's record toggle. It is kept separately from the camera service's State, which
        /// StartRecording and StopRecording check.
        /// </summary>
        public RecordState RecState { get; set; }

        #endregion
        #region Constructors

        public VMRecorderPage(ICameraCaptureService cameraService, IDispatcherService dispatcher, INavigationService navService, ISoundService soundService, IConfigurationService configurationService, ILocationService locationService, IVideosService videosService, IMixpanelService mixService, IUIMessagesService messagesBoxService, ITimerService timerService, IIsolateStorageWrapper isolateStorageWrapper)
        {
            this.cameraService = cameraService;
            this.dispatcher = dispatcher;
            this.navService = navService;
            this.soundService = soundService;
            this.configurationService = configurationService;
            this.locationService = locationService;
            this.videosService = videosService;
            this.mixService = mixService;
            this.messagesBoxService = messagesBoxService;
            this.isolateStorageWrapper = isolateStorageWrapper;

            settingsEnabled = false;
            this.supportedFormats = new ObservableCollection<VideoFormatViewModel>();

            this.recordCommand = new DelegateCommand(this.RecordCommandExecute);
            this.changeQualityCommand = new DelegateCommand<CameraQuality>(this.ChangeQualityCommandExecute);

            this.IsBusy = false;
            this.isError = false;
            
            this.timerService = timerService;
            // The interval is set and Tick hooked here, but the timer only starts in
            // StartRecording.
            this.timerService.Interval = TIMERINTERVAL;
            this.timerService.Tick += this.OnTimerTick;

            int time;
            // If MaxRecordSeconds is not an integer, the resource default is used instead. For
            // example, "30" gives a 30 s limit.
            if (!int.TryParse(this.configurationService.UserCapabilities.MaxRecordSeconds, out time))
                time = int.Parse(AppResources.MaxRecordTime);
            this.MAXTIME = TimeSpan.FromSeconds(time);
            this.VideoLength = MAXTIME;
            this.isFrontCamera = false;
            this.Quality = CameraQuality.LowQuality;

            this.isPendingToCancel = false;

            this.RecState = RecordState.STOPPED;
        }

        #endregion Constructors
        #region Commands Methods

        /// <summary>
        /// While a clip is recording, Back stops the clip instead of leaving. While settings are
        /// open, Back just closes them. e.Cancel is set before any await, because the caller reads
        /// it as soon as this async void method yields.
        /// </summary>
        public override async void OnBackKeyPress(CancelEventArgs e)
        {
            if (this.IsBusy)
            {
                e.Cancel = true;
                if (this.RecState != RecordState.STOPPED)
                    await this.StopRecording();

                return;
            }

            if (this.SettingsEnabled)
            {
                this.SettingsEnabled = false;
                e.Cancel = true;
                return;
            }

            await Task.Delay(STOPDELAY);

            base.OnBackKeyPress(e);
        }
        #endregion
        #region Initialization Methods

        /// <summary>
        /// Lets the IsFrontCamera setter start an async setup without awaiting. Errors are caught
        /// inside InitializeVideoRecorder.
        /// </summary>
        private async void InitializeVideoRecorderaAsync()
        {
            await this.InitializeVideoRecorder();
        }

        #endregion
        #region Navigation Methods

        /// <summary>
        /// The camera is set up before the rest. If location is off on the device or in the app,
        /// pendingNearbies is set, and the first record press then prompts about location instead
        /// of recording.
        /// </summary>
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            await this.InitializeVideoRecorder();

            this.fromViewfinder = dictionary.Keys.Contains(AppResources.Key_fromviewfinder);
            base.OnNavigatedTo(e, dictionary);

            this.isolateStorageWrapper.CreateDirectoryIfNotExist();

            if (this.locationService.LocationEnabled && this.locationService.DeviceLocationEnabled)
                this.GetNearbies();
            else
                this.pendingNearbies = true;

            this.RecState = RecordState.STOPPED;
        }

        /// <summary>
        /// Ends the nearby loop first. Any running clip is stopped and a failure there is
        /// swallowed, so the camera is still disposed and the timer stopped before the page is
        /// left.
        /// </summary>
        public override async void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            this.canGetNearbies = false;
            try
            {

                if (this.IsBusy)
                {
                    await this.cameraService.StopRecording();
                    this.IsBusy = false;
                    this.VideoLength = this.MAXTIME;
                }
            }
            catch
            {
                this.IsBusy = false;
            }

            await this.DisposeVideoRecorder();
            await this.mixService.SendEvent("Exited Camera", null);
            this.timerService.Stop();
            this.RecState = RecordState.STOPPED;

            base.OnNavigatingFrom(e);
        }
        #endregion Navigation Methods

        #region Inicialization Section

        /// <summary>
        /// Opens the camera for the current front/back choice and exposes its preview brush. It
        /// then rebuilds SupportedFormats from the camera's sizes. The selectedFormat field is
        /// written directly, so the setter's UpdateCaptureSize and settings close do not run. Any
        /// exception ends in ShowTechnicalError on the dispatcher.
        /// </summary>
        public async Task InitializeVideoRecorder()
        {
            try
            {

                await this.cameraService.InitializeCapture(this.IsFrontCamera);
                this.IsBusy = false;
                this.VideoRecorderBrush = this.cameraService.VideoBrush;

                this.VideoLength = this.MAXTIME;
               

                this.SupportedFormats.Clear();
                foreach (Size size in this.cameraService.SupportedFormats)
                    this.SupportedFormats.Add(new VideoFormatViewModel(size));

                this.selectedFormat = new VideoFormatViewModel(this.cameraService.CaptureSize);

                this.RaisePropertyChanged("SupportedFor");

            }
            catch (System.Exception)
            {
                this.dispatcher.CallDispatcher(this.ShowTechnicalError);
            }
        }

        /// <summary>
        /// Recording starts only with enough free space and the camera in the Stopped state.
        /// Otherwise RecState goes back to STOPPED, so the next press tries to start again.
        /// </summary>
        private async Task StartRecording()
        {
            await this.mixService.SendEvent("Started Recording", null);
            this.CanRecord = false;

            if (this.isolateStorageWrapper.EnoughFreeSpace() && this.cameraService.State == CameraCaptureState.Stopped)
            {

                try
                {
                    string filename;
                    this.soundService.PlayStarRecordingSound();
                    filename = this.isolateStorageWrapper.GetLastFileName();
                    // Cleared so that this clip gets its own record from CreateVideo, here, in
                    // GetNearbies or in StopRecording.
                    this.currentVideo = null;

                    await this.cameraService.StartRecording(filename);

                    // VideoLength is reset after the camera has started, so the countdown begins
                    // from the full limit.
                    this.VideoLength = this.MAXTIME;
                    this.IsBusy = true;

                    this.timerService.Start();

                    // UTC start time. CreateVideo later stores it as the record's
                    // OriginalDateTime.
                    this.recordDate = DateTime.UtcNow;

                    // Creates the record only when a position is already known. Otherwise
                    // GetNearbies creates it once the position arrives, or StopRecording creates
                    // it at the end.
                    if (this.currentPosition != null)
                    {
                        await this.CreateVideo();

                    }
                }
                catch (Exception)
                {
                    this.dispatcher.CallDispatcher(this.OnRecordingError);
                }
            }
            else
            {
                this.RecState = RecordState.STOPPED;
            }

            this.CanRecord = true;

        }

        /// <summary>
        /// Builds a VideoModel from the storage wrapper's last file name and path and the current
        /// filming count. The service is asked to create the video with its coordinates. Latitude
        /// and longitude stay NaN when no position is known.
        /// </summary>
        private async Task CreateVideo()
        {
            double latitud = double.NaN, longitud = double.NaN;

            VideoModel videoData = new VideoModel()
            {
                Name = this.isolateStorageWrapper.LastFileName,
                Path = this.isolateStorageWrapper.LastCompletePath,
                Filming = this.filming
            };

            if (this.currentPosition != null)
            {
                latitud = this.currentPosition.Coordinate.Latitude;
                longitud = this.currentPosition.Coordinate.Longitude;
            }

            this.currentVideo = await this.videosService.CreateVideoAsync(videoData, latitud, longitud);

            // Stamps the record with the UTC start time saved in StartRecording, then starts the
            // record's source.
            this.currentVideo.OriginalDateTime = this.recordDate;

            await this.currentVideo.StartSource();

        }

        #endregion

        /// <summary>
        /// A pending stop takes priority over the countdown. Otherwise, at one second or less the
        /// clip is stopped; above that, one interval is subtracted.
        /// </summary>
        private async void OnTimerTick(object sender, EventArgs e)
        {
            if (this.isPendingToCancel)
            {
                this.isPendingToCancel = false;
                await this.StopRecording();
            }
            else
            {
                if (this.VideoLength.TotalSeconds <= 1)
                    await this.StopRecording();
                else
                    this.VideoLength = this.VideoLength.Subtract(this.timerService.Interval);
            }
        }

        /// <summary>
        /// Record toggle. Pending location setup is handled first. Then come the guards. Finally it
        /// starts a clip, or stops one: immediately when the countdown has begun, or deferred to
        /// the next tick when it has not.
        /// </summary>
        public async void RecordCommandExecute()
        {
            if (this.pendingNearbies)
            {
                // If the user accepts, they go to the phone's location settings when device
                // location is off, otherwise to the app settings. If they decline, the page
                // navigates back. Either way nothing is recorded on this press.
                bool climatizeAccepted = this.messagesBoxService.ShowMessage(AppResources.VideoRecordingLocationOff, "", true);

                if (climatizeAccepted)
                {
                    if (!this.locationService.DeviceLocationEnabled)
                        await this.navService.NavigateToPhoneLocationSettings();
                    else
                        this.navService.NavigateToSettings();
                }
                else
                    this.navService.NavigateBack();

                return;
            }

            // A press while busy, with no preview brush, or with settings open only closes the
            // settings panel.
            if (!this.CanRecord || this.cameraService.IsVideoBrushNull() || this.SettingsEnabled)
            {
                this.SettingsEnabled = false;
                return;
            }

            if (this.RecState == RecordState.RECORDING)
            {
                // VideoLength still equal to MAXTIME means no tick has run since the start. The
                // stop is then flagged, and OnTimerTick carries it out.
                if (this.videoLength < MAXTIME)
                {
                    this.RecState = RecordState.STOPPED;

                    await this.StopRecording();
                }
                else
                    this.isPendingToCancel = true;
            }
            else
            {
                this.RecState = RecordState.RECORDING;

                await this.StartRecording();
            }
        }
        private Geoposition currentPosition;
        private ObservableCollection<VideoFormatViewModel> supportedFormats;
        private VideoFormatViewModel selectedFormat;
        /// <summary>
        /// True when location was off at navigation. It is cleared when GetNearbies starts.
        /// </summary>
        private bool pendingNearbies;
        /// <summary>
        /// The record for the current clip. It is null from record start until CreateVideo runs.
        /// </summary>
        private LocalVideoViewModel currentVideo;
        private DateTime recordDate;

        private bool canGetNearbies = true;
        /// <summary>
        /// Generation counter for GetNearbies loops. Each call increments it and keeps its own run
        /// value. For example, a first loop with run 1 exits at its next check once a second call
        /// sets nearbiesRun to 2.
        /// </summary>
        private int nearbiesRun;

        /// <summary>
        /// Polls the nearby-users count every NEARBIESINTERVAL (3 s) until StopRecording or leaving
        /// the page clears canGetNearbies. Any exception, including a failed position lookup, ends the loop
        /// silently and leaves the last shown count in place.
        /// </summary>
        private async void GetNearbies()
        {
            try
            {
                this.pendingNearbies = false;

                this.canGetNearbies = true;
                int run = ++this.nearbiesRun;

                Geoposition tmpPosition = await this.locationService.GetCurrentPosition(true, new TimeSpan(0, 5, 0), TimeSpan.FromSeconds(10));

                this.currentPosition = tmpPosition;

                if (this.currentPosition != null)
                {
                    // If a clip started before the position was known, its record is created now
                    // so it carries coordinates.
                    if (this.IsBusy && this.currentVideo == null)
                    {
                        await this.CreateVideo();
                    }

                    do
                    {
                        var client = TelnezoClientFactory.Client;

                        NearbyKind kind;

                        // While recording, only users who are recording are requested; otherwise
                        // all nearby users are requested.
                        if (this.IsBusy)
                            kind = NearbyKind.Recording;
                        else
                            kind = NearbyKind.All;

                        NearbyResponse nearby = await client.NearbyAsync(TelnezoClientFactory.CurrentUserCard, this.currentPosition.Coordinate.Latitude, this.currentPosition.Coordinate.Longitude, kind);

                        if (nearby.IsSuccess)
                        {
                            // Total is ready plus recording users. For example, Ready 4 and
                            // Recording 2 format NearbyUsersText with 2 and 6. A failed response
                            // leaves the previous text and count unchanged.
                            this.filming = nearby.Value.Recording;
                            int readys = nearby.Value.Ready;
                            int total = readys + this.filming;

                            this.Nearby = string.Format(AppResources.NearbyUsersText, this.filming, total);
                            this.ShowNearbyInfo = true;
                        }

                        TimeSpan interval = NEARBIESINTERVAL;

                        // The loop condition is checked only after this delay. A stop during the
                        // delay therefore ends the loop at its next check, without sending another
                        // request.
                        await Task.Delay((int)interval.TotalMilliseconds);
                    }
                    while (this.canGetNearbies && run == this.nearbiesRun);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Blocks the record command and ends the nearby loop. The stop itself runs only when the
        /// camera reports Recording, so a second call after a stop does nothing but toggle
        /// CanRecord.
        /// </summary>
        public async Task StopRecording()
        {
            this.CanRecord = false;
            this.canGetNearbies = false;

            try
            {
                if (this.cameraService.State == CameraCaptureState.Recording)
                {
                    this.soundService.PlayStopRecordingSound();
                    // The timer is stopped before the awaited camera stop, so no tick counts down
                    // or calls StopRecording again during it.
                    this.timerService.Stop();

                    await this.cameraService.StopRecording();

                    // Ensures that a clip recorded without a known position still gets a record,
                    // with NaN coordinates.
                    if (this.currentVideo == null)
                    {
                        await this.CreateVideo();
                    }

                    // Outside viewfinder mode, the upload page receives a new VideoModel built
                    // from the same file name, path and filming count.
                    if (!this.fromViewfinder)
                    {
                        VideoModel video = new VideoModel()
                        {
                            Name = this.isolateStorageWrapper.LastFileName,
                            Path = this.isolateStorageWrapper.LastCompletePath,
                            Filming = this.filming
                        };

                        this.navService.NavigateToUploadVideoStep1Page(video);
                    }
                }
            }
            catch (Exception)
            {
                this.dispatcher.CallDispatcher(this.OnStopRecordingError);
            }

            this.CanRecord = true;
        }

        private void ChangeQualityCommandExecute(CameraQuality quality)
        {

        }

        /// <summary>
        /// Releases the camera, then clears the brush so the view drops the preview.
        /// </summary>
        private async Task DisposeVideoRecorder()
        {
            await this.cameraService.DisposeCamera();
            this.VideoRecorderBrush = null;

        }

        /// <summary>
        /// Runs through the dispatcher after a failed camera setup. It shows the error and goes
        /// back when there is a page to return to.
        /// </summary>
        private void ShowTechnicalError()
        {
            System.Windows.MessageBox.Show(AppResources.RecordingErrorText);

            if (this.navService.CanGoBack)
                this.navService.NavigateBack();
        }

        /// <summary>
        /// Dispatcher handler for a failed recording start. It shows the error and goes back when
        /// possible.
        /// </summary>
        private void OnRecordingError()
        {
            System.Windows.MessageBox.Show(AppResources.RecordingErrorText);

            if (this.navService.CanGoBack)
                this.navService.NavigateBack();
        }

        /// <summary>
        /// Dispatcher handler for a failed recording stop. It shows the error and goes back when
        /// possible.
        /// </summary>
        private void OnStopRecordingError()
        {
            System.Windows.MessageBox.Show(AppResources.RecordingErrorText);

            if (this.navService.CanGoBack)
                this.navService.NavigateBack();
        }
    }
}
