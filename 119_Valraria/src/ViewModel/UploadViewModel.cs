/*
 * Tracks video uploads for a list view and moves each one through a chain of web requests and a
 * background file transfer. A new item arrives by messenger, is checked against the server's free
 * quota, gets an upload ticket, and is handed to the upload service. When the transfer reports
 * completion, the upload is confirmed, then title, description, tags and privacy are set one
 * request at a time, each reply sending the next, until the item is Ready. Replies are matched to
 * items by video path for quota and ticket, and by ticket id after that. Items the current network
 * may not start wait, and page activation or a one-minute timer resumes them from their recorded
 * state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Practices.ServiceLocation;
using velneNex.Umbrella;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;
using Valraria.Business.Contracts;
using Valraria.Converters;
using Valraria.Extensions;
using Valraria.InfraStructure;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Settings;
using Valraria.Model.DataContracts.Upload;
using Valraria.Resources.Localization;

using NetworkInterfaceType = Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType;

using ValrariaApi = Valraria.InfraStructure.ValrariaApi;
namespace Valraria.ViewModel
{
    /// <summary>
    /// Owns the shared upload list and the request chain. HandleResponse routes each reply by the
    /// RequestInfo's MessageType and MessageId, which are the request type and the last argument
    /// given to SendRequest.
    /// </summary>
    public class UploadViewModel : RequestBase
    {
        /// <summary>
        /// The single list behind VideoUploads. Items are added by startUpload and by the queue
        /// restore. They are removed by removeUpload, by clearUploadList and by the invalid-ticket
        /// path.
        /// </summary>
        private readonly ObservableCollection<UploadInfo> _uploads = new ObservableCollection<UploadInfo>();

        /// <summary>
        /// Exists only while some upload is held back by allowUpload. It is discarded once a tick
        /// finds uploads allowed, or on Cleanup.
        /// </summary>
        private DispatcherTimer _wifiCheckTimer;

        /// <summary>
        /// Resolved once from the service locator and started in the constructor. It queues
        /// transfers in doUpload and supplies the restored queue.
        /// </summary>
        private readonly IUploadService _uploadService;

        [SuppressMessage("velnenex.Usage", "NV0012:DoNotUseServiceLocatorCurrent", Justification = "TODO")]
        [SuppressMessage("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "TODO")]
        public UploadViewModel()
        {
            // Commands are created before any other setup, so they are already set when the rest
            // of the constructor runs.
            RegisterCommands();

            // Every UploadInfo sent through the default messenger is treated as a new upload and
            // handed to startUpload.
            Messenger.Default.Register<UploadInfo>(this, startUpload);

            var serviceLocator = ServiceLocator.Current;

            _uploadService = serviceLocator.GetInstance<IUploadService>();
            
            _uploadService.Start();

            // Rebuilds the list from the background transfer queue after a restart. The keys must
            // match those written in doUpload. As there, a restored item sends the complete request
            // once its transfer has completed.
            _uploadService
                .GetQueue()
                .Subscribe(
                    items => _uploads.AddRange(items.Select(item => new UploadInfo
                    {
                        Title = item.Item.ExtraData.FindOrDefault("Title"),
                        Description = item.Item.ExtraData.FindOrDefault("Description"),
                        Tags = item.Item.ExtraData.FindOrDefault("Tags"),
                        Privacy = item.Item.ExtraData.FindOrDefault("Privacy"),
                        Password = item.Item.ExtraData.FindOrDefault("Password"),
                        VideoPath = item.Item.ExtraData.FindOrDefault("VideoPath"),
                        Users = (item.Item.ExtraData.FindOrDefault("Users") ?? string.Empty).Split('\n').ToList(),
                        FileSize = long.Parse(item.Item.ExtraData.FindOrDefault("FileSize") ?? "0", CultureInfo.InvariantCulture),
                        Ticket = new Ticket { TicketDetails = new TicketDetails { TicketId = item.Item.ExtraData.FindOrDefault("TicketId") } },
                        TransfertItem = item
                    }).Do(upload => upload.Completed.Subscribe(_ => { }, ex => { }, () => uploadCompleted(upload)))),
                    ex => this.Log().Error(ex));

            // Each announcement of VideoUploads also announces CanClear. Code that adds, removes
            // or clears items raises VideoUploads afterwards to keep CanClear current.
            this.ObserveProperty("VideoUploads")
                .Subscribe(
                    _ => RaisePropertyChanged("CanClear"),
                    ex => this.Log().Error(ex));
        }

        public ObservableCollection<UploadInfo> VideoUploads
        {
            get { return _uploads; }
        }

        /// <summary>
        /// True when at least one item is Ready, which is the only state that clearUploadList
        /// removes.
        /// </summary>
        public bool CanClear
        {
            get
            {
                if (VideoUploads != null)
                {
                    return VideoUploads.Any(v => v.State == UploadState.Ready);
                }

                return false;
            }
        }

        /// <summary>
        /// When uploading is allowed, resumes every unfinished item through CheckState. Otherwise
        /// it arms the one-minute recheck timer, which resumes them later. Activated does the same.
        /// </summary>
        public override void Revived()
        {
            base.Revived();

            if (allowUpload())
            {
                CheckUploads();
            }
            else
            {
                startUploadCheckTimer();
            }
        }

        public override void Activated()
        {
            base.Activated();

            if (allowUpload())
            {
                CheckUploads();
            }
            else
            {
                startUploadCheckTimer();
            }
        }

        /// <summary>
        /// Stops the recheck timer and lets each item remove its transfer and delete its own files.
        /// It then deletes any .mp4 or .mp4.jpg file left in the root of isolated storage.
        /// </summary>
        public override void Cleanup()
        {
            if (_wifiCheckTimer != null)
            {
                _wifiCheckTimer.Stop();
                // The Tick handler is detached as well as the timer stopped, so the dropped timer
                // keeps no reference back to this instance.
                _wifiCheckTimer.Tick -= wifiCheckTimer_Tick;

                _wifiCheckTimer = null;
            }

            foreach (var upload in VideoUploads)
            {
                upload.Cleanup();
            }

            try
            {
                using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Get the file/directory names.
                    var fileNames = storage.GetFileNames();

                    // GetFileNames without a pattern lists only root-level files. The ordinal
                    // match is case-sensitive, so a name ending in ".MP4" is kept.
                    foreach (var fileName in fileNames)
                    {
                        // Delete a file when the end matches the extension.
                        if (fileName.EndsWith(".mp4.jpg", StringComparison.Ordinal) || fileName.EndsWith(".mp4", StringComparison.Ordinal))
                        {
                            storage.DeleteFile(fileName);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // do NOT impact the rest of the app if video removal fails.                    
            }

            // The base cleanup runs last, after the items and the stored files are dealt with.
            base.Cleanup();
        }

        /// <summary>
        /// Adds the item, then either starts it at once with a quota request or marks it NotStarted
        /// and arms the timer. On a later tick, CheckUploads moves NotStarted to Starting and
        /// requests the quota.
        /// </summary>
        public void startUpload(UploadInfo info)
        {
            _uploads.Add(info);

            if (allowUpload())
            {
                info.State = UploadState.Starting;
                // The video path is the quota request's message id, and HandleUploadQuotaResponse
                // uses it to find this item again. Two items with the same path would make that
                // SingleOrDefault lookup throw, and HandleResponse would swallow the exception.
                getQuota(info.VideoPath);
            }
            else
            {
                info.State = UploadState.NotStarted;
                startUploadCheckTimer();
            }

            // Raising VideoUploads also refreshes CanClear through the constructor's property
            // observer.
            RaisePropertyChanged("VideoUploads");
        }

        /// <summary>
        /// The values mark each item's phase: transfer (NotStarted to Paused), server confirmation
        /// (Completing), field setting (SettingFields), then Ready. CheckState resumes
        /// CompletingStopped and SettingStopped by moving them back to Completing or SettingFields.
        /// </summary>
        public enum UploadState
        {
            NoSpace = 0,
            NotStarted = 1,
            Starting = 2,
            Running = 3,
            Waiting = 4,
            Paused = 5,
            Completing = 6,
            CompletingStopped = 7,
            SettingFields = 8,
            SettingStopped = 9,
            Ready = 10,
            Error = 11,
            Stopped = 12
        }

        /// <summary>
        /// One upload's data and view state. The transfer item feeds State and UploadPercentage,
        /// while Running, CanRetry, CanCancel, Progress and UploadStatus are recomputed from State
        /// on each read.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "The Cleanup process seesms to do the job")]
        public class UploadInfo : ViewModelBase
        {
            /// <summary>
            /// Holds the current transfer status subscription. Assigning a new Disposable disposes
            /// the previous one, so at most one transfer is watched at a time.
            /// </summary>
            private readonly SerialDisposable _subscription = new SerialDisposable();
            /// <summary>
            /// Buffers the one completion signal and its termination. A subscriber that arrives
            /// after the transfer finished still gets its completion callback, run immediately on
            /// the subscribing thread.
            /// </summary>
            private readonly ReplaySubject<Unit> _completed = new ReplaySubject<Unit>(1, Scheduler.Immediate);

            private const string TitlePropertyName = "Title";
            private const string TitleDisplayPropertyName = "TitleDisplay";
            private const string VideoPathPropertyName = "VideoPath";
            private const string VideoThumbPathPropertyName = "VideoThumbPath";
            private const string RunningPropertyName = "Running";
            private const string UploadStatusPropertyName = "UploadStatus";
            private const string FileSizeTextPropertyName = "FileSizeText";
            private const string NoSpacePropertyName = "NoSpace";
            private const string CanRetryPropertyName = "CanRetry";
            private const string CanCancelPropertyName = "CanCancel";
            private const string ProgressPropertyName = "Progress";
            private const string UploadPercentagePropertyName = "UploadPercentage";

            private string _videoPath;
            private UploadState _state = UploadState.NotStarted;
            private string _title;
            private long _fileSize;
            private string _fileSizeText = string.Empty;

            private Ticket _ticket;
            private IBackgroundTransferItemStatusObservable _transfertItem;

            private double _uploadPercentage;

            /// <summary>
            /// The ticket id is the message id of the confirmation and field-setting replies, so it
            /// must stay set once the ticket arrives.
            /// </summary>
            public Ticket Ticket
            {
                get
                {
                    return _ticket;
                }

                set
                {
                    // A null assignment is ignored, so a ticket once set can be replaced but not
                    // cleared.
                    if (value != null)
                    {
                        _ticket = value;
                    }
                }
            }

            /// <summary>
            /// Compared against the server's free quota in HandleUploadQuotaResponse. Each set
            /// rebuilds FileSizeText.
            /// </summary>
            public long FileSize
            {
                get { return _fileSize; }

                set
                {
                    _fileSize = value;
                    UpdateFileSizeText();
                }
            }

            public string Title
            {
                get
                {
                    return _title;
                }

                set
                {
                    _title = value;
                    RaisePropertyChanged(TitlePropertyName);
                    // TitleDisplay is derived from the title, so bindings to it are told to
                    // re-read.
                    RaisePropertyChanged(TitleDisplayPropertyName);
                }
            }

            /// <summary>
            /// Falls back to the localized empty-title text when the title is null or empty. The
            /// private setter does nothing.
            /// </summary>
            public string TitleDisplay
            {
                get
                {
                    if (!string.IsNullOrEmpty(_title))
                    {
                        return _title;
                    }

                    return AppResources.EMPTY_TITLE;
                }

                private set
                {
                }
            }

            public string Description { get; set; }

            public string Tags { get; set; }

            public string Privacy { get; set; }

            public string Password { get; set; }

            public List<string> Users { get; set; }

            public string VideoId { get; set; }

            /// <summary>
            /// Derived from State. The State setter raises its change notification.
            /// </summary>
            public bool NoSpace
            {
                get
                {
                    return _state == UploadState.NoSpace ? true : false;
                }
            }

            public string VideoPath
            {
                 get
                {
                    return _videoPath;
                }

                set
                {
                    _videoPath = value;
                    RaisePropertyChanged(VideoPathPropertyName);
                    // VideoThumbPath is built from the path, so it is announced along with it.
                    RaisePropertyChanged(VideoThumbPathPropertyName);
                }
            }

            public string VideoThumbPath
            {
                get
                {
                    // Appends ".jpeg" to the whole path. For example, "clip.mp4" gives
                    // "clip.mp4.jpeg".
                    return string.Format(CultureInfo.InvariantCulture, "{0}.jpeg", VideoPath);
                }
            }

            public string FileSizeText
            {
                get
                {
                    return _fileSizeText;
                }

                set
                {
                    // A null value is ignored, leaving the previous text in place.
                    if (value != null)
                    {
                        _fileSizeText = value;
                        RaisePropertyChanged(FileSizeTextPropertyName);
                    }
                }
            }

            public string UploadStatus
            {
                get
                {
                    // NoSpace, Error and Stopped all fall through to the default error text.
                    switch (_state)
                    {
                        case UploadState.Waiting:
                            // The flags are tested in order Network, USB, WiFi, so only the first
                            // one set is shown. A reason of Network and WiFi together shows the
                            // network message.
                            if ((WaitingReason & WaitingReason.Network) != 0)
                            {
                                return AppResources.UPLOAD_WAITING_NETWORK_STRING;
                            }

                            if ((WaitingReason & WaitingReason.USB) != 0)
                            {
                                return AppResources.UPLOAD_WAITING_USB_STRING;
                            }

                            if ((WaitingReason & WaitingReason.WiFi) != 0)
                            {
                                return AppResources.UPLOAD_WAITING_WIFI_STRING;
                            }

                            return AppResources.UPLOAD_WAITING_STRING;

                        case UploadState.NotStarted:
                        case UploadState.Paused:
                            return AppResources.UPLOAD_WAITING_STRING;

                        case UploadState.Starting:
                            return AppResources.UPLOAD_INITALIZING_STRING;

                        case UploadState.Running:
                        case UploadState.Completing:
                            return AppResources.UPLOAD_UPLOADING_STRING;

                        case UploadState.SettingFields:
                            return AppResources.UPLOAD_FINALIZING_STRING;

                        case UploadState.CompletingStopped:
                        case UploadState.SettingStopped:
                            return AppResources.UPLOAD_STOPPED_STRING;

                        case UploadState.Ready:
                            return AppResources.UPLOAD_COMPLETE_STRING;

                        default:
                            return AppResources.UPLOAD_ERROR_STRING;
                    }
                }
            }

            /// <summary>
            /// Changes of State drive every derived property, so the setter announces them and does
            /// nothing when the value is unchanged.
            /// </summary>
            public UploadState State
            {
                get
                {
                    return _state;
                }

                set
                {
                    if (value != _state)
                    {
                        _state = value;

                        // The notifications are queued on the UI dispatcher rather than raised
                        // inline. State can be set from a transfer status callback in
                        // MonitorState, and bindings must update on the UI thread.
                        Deployment.Current.Dispatcher.BeginInvoke(() => RaisePropertyChanged(RunningPropertyName));
                        Deployment.Current.Dispatcher.BeginInvoke(() => RaisePropertyChanged(NoSpacePropertyName));
                        Deployment.Current.Dispatcher.BeginInvoke(() => RaisePropertyChanged(CanRetryPropertyName));
                        Deployment.Current.Dispatcher.BeginInvoke(() => RaisePropertyChanged(CanCancelPropertyName));
                        Deployment.Current.Dispatcher.BeginInvoke(() => RaisePropertyChanged(ProgressPropertyName));

                        // When the new state is NoSpace, UploadStatus is not announced.
                        if (_state != UploadState.NoSpace)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() => RaisePropertyChanged(UploadStatusPropertyName));
                        }
                    }
                }
            }

            /// <summary>
            /// Maps the whole pipeline to 0..1. While transferring, the upload fraction is scaled
            /// into 0.1..0.8, so 0.5 gives 0.5 × 0.7 + 0.1 = 0.45. Confirmation holds at 0.8, field
            /// setting at 0.9, and Ready at 1.
            /// </summary>
            public double Progress
            {
                get
                {
                    switch (_state)
                    {
                        case UploadState.Starting:
                            return 0.1;

                        case UploadState.Running:
                        case UploadState.Waiting:
                        case UploadState.Paused:
                            return (UploadPercentage * 0.7) + 0.1;

                        case UploadState.Completing:
                        case UploadState.CompletingStopped:
                            return 0.8;

                        case UploadState.SettingFields:
                        case UploadState.SettingStopped:
                            return 0.9;

                        case UploadState.Ready:
                            return 1;

                        default:
                            return 0;
                    }
                }
            }

            /// <summary>
            /// Written from each Transferring status in MonitorState. Both notifications are queued
            /// on every set, whether or not the value changed.
            /// </summary>
            public double UploadPercentage
            {
                get
                {
                    return _uploadPercentage;
                }

                set
                {
                    _uploadPercentage = value;

                    Deployment.Current.Dispatcher.BeginInvoke(() => RaisePropertyChanged(UploadPercentagePropertyName));
                    Deployment.Current.Dispatcher.BeginInvoke(() => RaisePropertyChanged(ProgressPropertyName));
                }
            }

            /// <summary>
            /// Running counts Running, Waiting, Paused, Completing and SettingFields. Starting is
            /// not included.
            /// </summary>
            public bool Running
            {
                get
                {
                    return (_state == UploadState.Running
                         || _state == UploadState.Completing
                         || _state == UploadState.SettingFields
                         || _state == UploadState.Waiting
                         || _state == UploadState.Paused);
                }
            }

            /// <summary>
            /// Covers each state that CheckState can restart, plus Stopped, which retryUpload first
            /// turns into NotStarted.
            /// </summary>
            public bool CanRetry
            {
                get
                {
                    if (_state == UploadState.CompletingStopped
                     || _state == UploadState.NoSpace
                     || _state == UploadState.NotStarted
                     || _state == UploadState.SettingStopped
                     || _state == UploadState.Error
                     || _state == UploadState.Stopped)
                    {
                        return true;
                    }

                    return false;
                }
            }

            /// <summary>
            /// Cancelling is offered only before or during the transfer itself, not once
            /// confirmation or field setting has begun.
            /// </summary>
            public bool CanCancel
            {
                get
                {
                    if (_state == UploadState.Running
                     || _state == UploadState.Waiting
                     || _state == UploadState.Paused
                     || _state == UploadState.NotStarted)
                    {
                        return true;
                    }

                    return false;
                }
            }

            /// <summary>
            /// Setting this property starts watching the new transfer item. Setting it to null
            /// stops watching.
            /// </summary>
            public IBackgroundTransferItemStatusObservable TransfertItem
            {
                get
                {
                    return _transfertItem;
                }

                set
                {
                    _transfertItem = value;
                    MonitorState(_transfertItem);
                }
            }

            /// <summary>
            /// Flags copied from the transfer's Waiting status. UploadStatus reads them to pick the
            /// waiting message.
            /// </summary>
            public WaitingReason WaitingReason { get; set; }

            [SuppressMessage("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "TODO")]
            [SuppressMessage("velnenex.Usage", "NV0002:RxSubscribeShouldHandleErrors", Justification = "TODO")]
            public override void Cleanup()
            {
                try
                {
                    if (TransfertItem != null)
                    {
                        TransfertItem.Item.Remove(Schedulers.Default).Subscribe();
                    }

                    using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        storage.DeleteFile(VideoPath);
                        storage.DeleteFile(VideoPath + ".jpg");
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if(_subscription != null)
                    {
                        _subscription.Dispose();
                    }

                    if(_completed != null)
                    {
                        _completed.Dispose();
                    }
                }

                base.Cleanup();
            }

            /// <summary>
            /// Formats the byte count with the unit chosen by BytesConverter, to one decimal place
            /// with invariant separators. A value of 1234.5 becomes "1,234.5" plus the unit, then
            /// the result is inserted into the localized size format. Any exception leaves the text
            /// empty.
            /// </summary>
            public void UpdateFileSizeText()
            {
                try
                {
                    var outUnit = string.Empty;
                    var bytesConverted = BytesConverter.ConvertSize(FileSize, out outUnit);
                    var fileSizeText = string.Format(CultureInfo.InvariantCulture, "{0} {1}", bytesConverted.ToString("N1", CultureInfo.InvariantCulture), outUnit);
                    FileSizeText = string.Format(CultureInfo.InvariantCulture, AppResources.VIDEO_SIZE_FORMAT_TEXT, fileSizeText);
                }
                catch
                {
                    FileSizeText = string.Empty;
                }
            }

            [SuppressMessage("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "TODO")]
            [SuppressMessage("velnenex.Usage", "NV0002:RxSubscribeShouldHandleErrors", Justification = "TODO")]
            public void Cancel()
            {
                if(TransfertItem != null)
                {
                    TransfertItem.Item.Cancel(Schedulers.Default).Subscribe();
                }

                // Clearing the item also stops state monitoring, so the item is marked Stopped
                // here.
                TransfertItem = null;
                State = UploadState.Stopped;
            }

            [SuppressMessage("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "TODO")]
            private void MonitorState(IBackgroundTransferItemStatusObservable transfertItem)
            {
                if(transfertItem == null)
                {
                    _subscription.Disposable = null;
                    return;
                }

                // Replacing the SerialDisposable's content disposes any previous subscription, so
                // switching transfer items never leaves two feeds writing State.
                _subscription.Disposable = transfertItem
                    .Subscribe(
                        transfertState => {
                            switch (transfertState.State)
                            {
                                case TransferState.Transferring:
                                    State = UploadState.Running;
                                    UploadPercentage = transfertState.UploadPercentage;
                                    break;

                                // Completion does not change State here. The view model's
                                // completion callback, uploadCompleted, moves the item to
                                // Completing.
                                case TransferState.Completed:
                                    // OnNext followed by OnCompleted ends the subject. Subscribers
                                    // registered in doUpload or in the queue restore receive this
                                    // termination through their completion callback.
                                    _completed.OnNext();
                                    _completed.OnCompleted();

                                    // The finished item is removed from the background transfer
                                    // queue, and any error is only logged.
                                    _transfertItem.Item.Remove(Schedulers.Default)
                                        .Subscribe(_ => { }, ex => this.Log().Error(ex));
                                    break;

                                case TransferState.Paused:
                                    State = UploadState.Paused;
                                    break;

                                // State is set before WaitingReason. The UploadStatus notification
                                // that reads the reason is queued on the dispatcher, not raised
                                // inline.
                                case TransferState.Waiting:
                                    State = UploadState.Waiting;
                                    WaitingReason = transfertState.WaitingReason;
                                    break;

                                default:
                                    break;
                            }

                        },
                        ex => this.Log().Error(ex));
            }

            /// <summary>
            /// Exposes the single completion signal. Callers in this document use only its
            /// completion callback.
            /// </summary>
            public IAsyncValue<Unit> Completed
            {
                get
                {
                    return _completed.AsAsyncValue();
                }
            }
        }

        [SuppressMessage("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "TODO")]       
        private void doUpload(UploadInfo fileInfo)
        {
            _uploadService.Upload(
                    fileInfo.Ticket.TicketDetails.TicketId,
                    fileInfo.Ticket.TicketDetails.Endpoint,
                    fileInfo.VideoPath,
                    "video/mp4",
                    TransferPreference.WaitForNetwork,
                    extraData => {
                        extraData.Add("Title", fileInfo.Title);
                        extraData.Add("Description", fileInfo.Description);
                        extraData.Add("Tags", fileInfo.Tags);
                        extraData.Add("Privacy", fileInfo.Privacy);
                        extraData.Add("Password", fileInfo.Password);
                        extraData.Add("VideoPath", fileInfo.VideoPath);
                        // Users are joined with newline, and the restore splits them on newline.
                        // An empty or null list is stored as an empty string, which comes back as
                        // a list holding one empty string.
                        extraData.Add("Users", fileInfo.Users != null ? string.Join("\n", fileInfo.Users) : string.Empty);
                        // Stored with invariant culture so that the restore's invariant long.Parse
                        // reads it back. A missing value restores as 0.
                        extraData.Add("FileSize", fileInfo.FileSize.ToString(CultureInfo.InvariantCulture));
                        extraData.Add("TicketId", fileInfo.Ticket.TicketDetails.TicketId);
                    })
                .Subscribe(
                    item => {
                        // Assigning the item starts status monitoring first. Because completion is
                        // replayed, hooking Completed afterwards still catches a transfer that has
                        // already finished.
                        fileInfo.TransfertItem = item;

                        fileInfo.Completed
                            .Subscribe(
                                _ => { },
                                ex => { },
                                () => uploadCompleted(fileInfo));
                    },
                    ex => this.Log().Error(ex));
        }

        /// <summary>
        /// Sends the confirmation request built from the ticket id and video path. Its message id
        /// is null, so the reply is matched by the ticket id found in the response body.
        /// </summary>
        private void uploadCompleted(UploadInfo item)
        {
            var url = ValrariaApi.Upload.CompleteUploadUrl(item.Ticket.TicketDetails.TicketId, item.VideoPath);

            SendRequest(new RequestInfo(RequestInfo.RequestType.CompleteUpload, url, "GET", null));

            item.State = UploadState.Completing;
        }

        /// <summary>
        /// Resumes or retries every item from its current state. Revived, Activated and the timer
        /// call it only when allowUpload permits.
        /// </summary>
        private void CheckUploads()
        {
            foreach (UploadInfo info in _uploads)
            {
                CheckState(info);
            }
        }

        /// <summary>
        /// Restarts an item from where it stopped. Stopped field setting restarts at the title
        /// request, stopped confirmation re-sends confirmation, and NotStarted, NoSpace, Starting
        /// and Error go back to the quota check.
        /// </summary>
        private void CheckState(UploadInfo info)
        {
            switch (info.State)
            {
                case UploadState.SettingStopped:
                    info.State = UploadState.SettingFields;
                    setTitle(info);
                    break;

                case UploadState.CompletingStopped:
                    info.State = UploadState.Completing;
                    var url = ValrariaApi.Upload.CompleteUploadUrl(info.Ticket.TicketDetails.TicketId, info.VideoPath);
                    SendRequest(new RequestInfo(RequestInfo.RequestType.CompleteUpload, url, "GET", null));
                    break;

                case UploadState.NotStarted:
                    info.State = UploadState.Starting;
                    getQuota(info.VideoPath);
                    break;

                case UploadState.NoSpace:
                case UploadState.Starting:
                    // A Starting item keeps its state and just gets a fresh quota request. A
                    // NoSpace item moves to Starting first.
                    if (info.State == UploadState.NoSpace)
                    {
                        info.State = UploadState.Starting;
                    }

                    getQuota(info.VideoPath);

                    break;

                case UploadState.Error:
                    info.State = UploadState.Starting;
                    getQuota(info.VideoPath);
                    break;

                default:
                    // Running, Waiting, Paused, Completing, SettingFields, Ready and Stopped are
                    // left as they are and only logged.
                    Logging.Instance.PrintToDebugLog(string.Format(CultureInfo.InvariantCulture, "UploadViewModel::checkState State: {0} Title: {1}", info.State, info.Title));
                    break;
            }
        }

        /// <summary>
        /// Creates the timer only when none exists, so repeated calls keep a single one-minute
        /// timer.
        /// </summary>
        private void startUploadCheckTimer()
        {
            if (_wifiCheckTimer == null)
            {
                _wifiCheckTimer = new DispatcherTimer();
                _wifiCheckTimer.Interval = new TimeSpan(0, 1, 0);
                _wifiCheckTimer.Tick += wifiCheckTimer_Tick;
                _wifiCheckTimer.Start();
            }
        }

        /// <summary>
        /// Keeps ticking every minute until uploading is allowed. It then resumes all items once
        /// and discards the timer, so the next hold-back creates a new one.
        /// </summary>
        private void wifiCheckTimer_Tick(object sender, EventArgs e)
        {
            if (allowUpload())
            {
                CheckUploads();

                if (_wifiCheckTimer != null)
                {
                    _wifiCheckTimer.Stop();
                    _wifiCheckTimer.Tick -= wifiCheckTimer_Tick;

                    _wifiCheckTimer = null;
                }
            }
        }

        /// <summary>
        /// First step of the field-setting chain. Its reply, keyed by ticket id, triggers
        /// setDescription, then addTags, then setPrivacy.
        /// </summary>
        private void setTitle(UploadInfo info)
        {
            var url = ValrariaApi.Activities.VideoMethods.SetTitleUrl(info.VideoId, info.Title);
            SendRequest(new RequestInfo(RequestInfo.RequestType.SetTitle, url, "GET", info.Ticket.TicketDetails.TicketId));
        }

        private void setDescription(UploadInfo info)
        {
            var url = ValrariaApi.Activities.VideoMethods.SetDescriptionUrl(info.VideoId, info.Description);
            SendRequest(new RequestInfo(RequestInfo.RequestType.SetDescription, url, "GET", info.Ticket.TicketDetails.TicketId));
        }

        private void addTags(UploadInfo info)
        {
            var url = ValrariaApi.Activities.VideoMethods.AddTagsUrl(info.VideoId, info.Tags);
            SendRequest(new RequestInfo(RequestInfo.RequestType.AddTags, url, "GET", info.Ticket.TicketDetails.TicketId));
        }

        private void setPrivacy(UploadInfo info)
        {
            // Privacy, password and user list are sent together. The reply to this request marks
            // the item Ready.
            var url = ValrariaApi.Activities.VideoMethods.SetPrivacyUrl(info.VideoId, info.Privacy, info.Password, info.Users);
            SendRequest(new RequestInfo(RequestInfo.RequestType.SetPrivacy, url, "GET", info.Ticket.TicketDetails.TicketId));
        }

        /// <summary>
        /// An empty quota URL sends nothing, so the item stays in Starting until CheckState tries
        /// again.
        /// </summary>
        private void getQuota(string videoPath)
        {
            var url = ValrariaApi.Upload.GetQuotaUrl();

            if (!string.IsNullOrEmpty(url))
            {
                SendRequest(new RequestInfo(RequestInfo.RequestType.UploadQuota, url, "GET", videoPath));
            }
        }

        private void getTicket(UploadInfo info)
        {
            var url = ValrariaApi.Upload.GetTicketUrl();

            // The video path is the message id, so HandleUploadTicketResponse finds the item by
            // path, because it has no ticket yet.
            SendRequest(new RequestInfo(RequestInfo.RequestType.UploadTicket, url, "GET", info.VideoPath));
        }

        /// <summary>
        /// Requires an available network. When the user setting limits uploads to Wi-Fi, only a
        /// Wireless80211 or Ethernet connection qualifies, so a cellular connection returns false.
        /// </summary>
        private bool allowUpload()
        {
            if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                if (UserSettings.Instance.OnlyWiFiUpload)
                {
                    if (Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                        Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        return true;
                    }

                    return false;
                }

                return true;
            }

            return false;
        }

        // Handlers 

        protected override void HandleResponse(string strResponse, RequestInfo info)
        {
            try
            {
                switch (info.MessageType)
                {
                    case RequestInfo.RequestType.CompleteUpload:
                        HandleCompleteUploadResponse(strResponse);
                        break;

                    case RequestInfo.RequestType.UploadQuota:
                        HandleUploadQuotaResponse(strResponse, info);
                        break;

                    case RequestInfo.RequestType.UploadTicket:
                        HandleUploadTicketResponse(strResponse, info);
                        break;

                    case RequestInfo.RequestType.CheckTicket:
                        HandleCheckTicketResponse(strResponse, info);
                        break;

                    case RequestInfo.RequestType.SetTitle:
                        HandleSetTitleResponse(info);
                        break;

                    case RequestInfo.RequestType.SetDescription:
                        HandleSetDescriptionResponse(info);
                        break;

                    case RequestInfo.RequestType.AddTags:
                        HandleAddTagsResponse(info);
                        break;

                    case RequestInfo.RequestType.SetPrivacy:
                        HandleSetPrivacyResponse(info);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Items without a ticket or ticket details are skipped. SingleOrDefault throws when two
        /// items share the ticket id, and no action runs when none matches.
        /// </summary>
        private void UploadInfoActionByTicketId(string ticketId, Action<UploadInfo> action)
        {
            var uploadInfo = _uploads.SingleOrDefault(u => u.Ticket != null && u.Ticket.TicketDetails != null && u.Ticket.TicketDetails.TicketId == ticketId);
            if (uploadInfo != null)
            {
                action(uploadInfo);
            }
        }

        private void UploadInfoActionByVideoPath(string videoPath, Action<UploadInfo> action)
        {
            // Matches by exact path. SingleOrDefault throws when two items share the path.
            var uploadInfo = _uploads.SingleOrDefault(u => u.VideoPath == videoPath);
            if (uploadInfo != null)
            {
                action(uploadInfo);
            }
        }

        /// <summary>
        /// The last step of the chain marks the item Ready, which enables opening the video and
        /// clearing it. It also sends a MyVideosArgs message for the MyVideos view.
        /// </summary>
        private void HandleSetPrivacyResponse(RequestInfo info)
        {
            UploadInfoActionByTicketId(
                info.MessageId,
                uploadInfo => {
                    uploadInfo.State = UploadState.Ready;

                    Messenger.Default.Send(new MyVideosArgs(ViewHandler.Views.MyVideosView, MyVideosArgs.MyVideosViewIds.MyVideos, true));
                });
        }

        private void HandleAddTagsResponse(RequestInfo info)
        {
            UploadInfoActionByTicketId(info.MessageId, uploadInfo => setPrivacy(uploadInfo));
        }

        private void HandleSetDescriptionResponse(RequestInfo info)
        {
            UploadInfoActionByTicketId(info.MessageId, uploadInfo => addTags(uploadInfo));
        }

        private void HandleSetTitleResponse(RequestInfo info)
        {
            UploadInfoActionByTicketId(info.MessageId, uploadInfo => setDescription(uploadInfo));
        }

        private void HandleCompleteUploadResponse(string strResponse)
        {
            // The reply carries the ticket id, which is the only link back to the item, because
            // the request's message id was null.
            var complete = ValrariaJsonConverter.Deserialize<UploadCompleted>(strResponse);

            if (complete.Status == "ok" && (complete.UploadCompletedDetails != null))
            {
                UploadInfoActionByTicketId(
                    complete.UploadCompletedDetails.TicketId,
                    uploadInfo => {
                        uploadInfo.State = UploadState.SettingFields;
                        // The video id from the confirmation is what the field-setting requests
                        // and openVideo use afterwards.
                        uploadInfo.VideoId = complete.UploadCompletedDetails.VideoId;

                        setTitle(uploadInfo);
                    });
            }
        }

        private void HandleCheckTicketResponse(string strResponse, RequestInfo info)
        {
            var ticket = ValrariaJsonConverter.Deserialize<Ticket>(strResponse);

            if (ticket.Status == "ok" && (ticket.TicketDetails != null))
            {
                UploadInfoActionByTicketId(
                    info.MessageId,
                    uploadInfo => {
                        // With a valid ticket, the transfer is queued again under that ticket.
                        // Otherwise the item is taken out and re-added through startUpload, which
                        // begins again with the quota check.
                        if (ticket.TicketDetails.Valid == "1")
                        {
                            doUpload(uploadInfo);
                        }
                        else
                        {
                            _uploads.Remove(uploadInfo);

                            startUpload(uploadInfo);
                        }
                    });

                RaisePropertyChanged("VideoUploads");
            }
        }

        private void HandleUploadTicketResponse(string strResponse, RequestInfo info)
        {
            var ticket = ValrariaJsonConverter.Deserialize<Ticket>(strResponse);

            if (ticket.Status == "ok" && (ticket.TicketDetails != null))
            {
                // A ticket reply is matched by the video path given to getTicket, and the ticket
                // is stored before doUpload reads its id and endpoint.
                UploadInfoActionByVideoPath(
                    info.MessageId,
                    uploadInfo => {
                        uploadInfo.Ticket = ticket;

                        doUpload(uploadInfo);
                    });
            }
        }

        private void HandleUploadQuotaResponse(string strResponse, RequestInfo info)
        {
            var quota = ValrariaJsonConverter.Deserialize<Quota>(strResponse);

            if (quota.Status == "ok" && quota.QuotaDetails != null)
            {
                UploadInfoActionByVideoPath(
                    info.MessageId,
                    uploadInfo => {
                        try
                        {
                            // The free space may arrive as a decimal string. It is parsed as a
                            // double and rounded to a whole byte count. With Free "2000000" and
                            // FileSize 2000000 the item becomes NoSpace, because the space must
                            // strictly exceed the size.
                            long available = Convert.ToInt64(double.Parse(quota.QuotaDetails.UploadSpace.Free, CultureInfo.InvariantCulture));

                            if (available > uploadInfo.FileSize)
                            {
                                // Enough space moves on to the ticket request. State stays
                                // Starting until the transfer reports a status.
                                getTicket(uploadInfo);
                            }
                            else
                            {
                                uploadInfo.State = UploadState.NoSpace;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    });
            }
        }
#region CommandsImpl

        public RelayCommand<UploadInfo> CancelCommand { get; private set; }
        public RelayCommand<UploadInfo> RetryCommand { get; private set; }
        public RelayCommand<UploadInfo> RemoveSelectedCommand { get; private set; }
        public RelayCommand ClearListCommand { get; private set; }
        public RelayCommand NewUploadCommand { get; private set; }
               
        public RelayCommand ValrariaPlusCommand { get; private set; }
        public RelayCommand<UploadInfo> OpenVideoCommand { get; private set; }

        /// <summary>
        /// Binds each command to its private handler. Handlers taking an UploadInfo receive the
        /// command parameter from the view.
        /// </summary>
        protected void RegisterCommands()
        {
            CancelCommand = new RelayCommand<UploadInfo>(msg => cancelUpload(msg)); 
            RetryCommand = new RelayCommand<UploadInfo>(msg => retryUpload(msg));  
            RemoveSelectedCommand = new RelayCommand<UploadInfo>(msg => removeUpload(msg));             
            ClearListCommand = new RelayCommand(() => clearUploadList());  
            NewUploadCommand = new RelayCommand(() => newUpload()); 
          
            ValrariaPlusCommand = new RelayCommand(() => openValrariaPlusView());
            OpenVideoCommand = new RelayCommand<UploadInfo>(msg => openVideo(msg));                      
        }

        private object cancelUpload(UploadInfo msg)
        {
            // Any item that CanCancel allows is cancelled here: Running, Waiting, Paused and
            // NotStarted.
            if (msg != null && msg.CanCancel)
            {
                msg.Cancel();
            }

            return null;
        }

        /// <summary>
        /// Does nothing when uploading is not allowed. Otherwise the item is restarted through
        /// CheckState.
        /// </summary>
        private object retryUpload(UploadInfo msg)
        {
            if (msg != null && allowUpload())
            {
                if (msg.State == UploadState.Stopped)
                {
                    // CheckState does not handle Stopped, so a cancelled item is first reset to
                    // NotStarted, which CheckState sends back to the quota check.
                    msg.State = UploadState.NotStarted;
                }

                CheckState(msg);
            }

            return null;
        }

        [SuppressMessage("velnenex.Usage", "NV0006:DisposeRxSubscriptions", Justification = "TODO")]
        [SuppressMessage("velnenex.Usage", "NV0002:RxSubscribeShouldHandleErrors", Justification = "TODO")]
        private object removeUpload(UploadInfo msg)
        {
            UploadInfoActionByVideoPath(
                msg.VideoPath,
                uploadInfo => {
                    if (uploadInfo.State == UploadState.Running)
                    {
                        uploadInfo.TransfertItem.Item.Cancel(Schedulers.Default).Subscribe();
                    }

                    uploadInfo.Cleanup();
                    _uploads.Remove(uploadInfo);

                    RaisePropertyChanged("VideoUploads");
                });

            if (msg != null)
            {
                foreach (UploadInfo info in _uploads)
                {
                    if (!string.IsNullOrEmpty(info.VideoPath) && !string.IsNullOrEmpty(msg.VideoPath))
                    {
                        if (info.VideoPath.Equals(msg.VideoPath))
                        {
                            break;
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Walks from the end so that removing an item does not shift the ones not yet checked.
        /// With three items, indexes 2, 1 and 0 are tested in turn, and only Ready ones are cleaned
        /// up and removed.
        /// </summary>
        private void clearUploadList()
        {
            if (_uploads != null)
            {
                for (int i = _uploads.Count; i > 0; i--)
                {
                    if (_uploads[i - 1].State == UploadState.Ready)
                    {
                        _uploads[i - 1].Cleanup();
                        _uploads.Remove(_uploads[i - 1]);
                    }
                }
            }
            RaisePropertyChanged("VideoUploads");
        }

        private void newUpload()
        {
            ViewHandler.ChangeView(ViewHandler.Views.CaptureView, null, NavigationStrategy.ForwardNormal);
        }

        private void openValrariaPlusView()
        {
            ViewHandler.ChangeView(ViewHandler.Views.ValrariaPlusView, null, NavigationStrategy.ForwardNormal);
        }

        /// <summary>
        /// Only Ready items have the VideoId set by the confirmation reply. The selection message
        /// is sent before navigating to the details view.
        /// </summary>
        private object openVideo(UploadInfo msg)
        {
            if (msg != null && msg.State == UploadState.Ready)
            {
                Messenger.Default.Send(new VideoSelectedArgs(msg.VideoId.ToString(), ViewHandler.Views.VideoDetailsView));
                ViewHandler.ChangeView(ViewHandler.Views.VideoDetailsView, null, NavigationStrategy.ForwardNormal);
            }

            return null;
        }
        #endregion
    }
}
