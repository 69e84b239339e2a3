using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Windows.Threading;
using System.Xml.Linq;
using Media.Playlist;
using Mirovia.Media;
using Mirovia.Radio;
using Mirovia.Radio.Pages;
using Platform;
using Reporting.Report;

namespace BaseRadioControllers.Controller
{
    /// <summary>
    /// The one player the app shares (BaseRadioApplication.PC). A station becomes a playlist: a
    /// personal station's XML, else the Icecast stream itself or the playlist file that names it.
    /// Its items play one after another through the media handler that BaseRadioApplication picks,
    /// and the state, the station and the track are properties the pages bind to.
    /// </summary>
    public class BasePlayerController : INotifyPropertyChanged
    {
        public enum PlayerStates
        {
            NONE,
            BUFFERING,
            PLAY,
            TRANSITION,
            ENDOFPLAYLIST
        }

        private const string DEFAULT_ALBUM_ART = "/Images/DefaultAlbumArt.png";
        private const int SKIPS_PER_STATION = 6;
        // Playback stops by itself when the user has not touched the app for this long.
        private static readonly TimeSpan DORMANCY = TimeSpan.FromHours(2);

        private PlayerStates mPlayerState = PlayerStates.NONE;
        private Playlist mPlaylist;
        private IMediaHandler mHandler;
        private AudioItem mItem;
        private MiroviaWebClient mPlaylistClient;
        private DispatcherTimer mDormancyTimer;
        private long mStationStart;
        private string[] mSavedMetaData;
        private string mStation, mTitle, mArtist, mAlbum, mAlbumArt = DEFAULT_ALBUM_ART, mProgress, mDuration;
        private int mSkipsRemaining;
        private TimeSpan mLength;

        public event PropertyChangedEventHandler PropertyChanged;

        public PlayerStates PlayerState
        {
            get { return mPlayerState; }
            set
            {
                if (mPlayerState != value)
                {
                    mPlayerState = value;
                    NotifyPropertyChanged("PlayerState");
                }
            }
        }

        public PlayerStates PreviousPlayerState { get; set; }

        public bool IsActive
        {
            get { return mPlayerState == PlayerStates.BUFFERING || mPlayerState == PlayerStates.PLAY || mPlayerState == PlayerStates.TRANSITION; }
        }

        public bool IsPlaying
        {
            get { return mPlayerState == PlayerStates.PLAY; }
        }

        public BaseRadioApplication.MiroviaAction CurrentAction { get; private set; }
        public string CurrentStationURL { get; private set; } = string.Empty;
        public string CurrentStationFormatType { get; private set; }
        /// <summary>The format of the station being switched to, until its first item plays.</summary>
        public string NextStationFormatType { get; private set; }
        public string CurrentStationMetaDataURL { get; private set; }
        public string CurrentStationContentType { get; private set; }
        public List<BaseRadioApplication.RadioStream> CurrentRadioStreams { get; private set; }
        public string CurrentDisc { get; private set; }
        public string CurrentCut { get; private set; }

        public string CurrentStation { get { return mStation; } set { Set(ref mStation, value, "CurrentStation"); } }
        public string CurrentTitle { get { return mTitle; } private set { Set(ref mTitle, value, "CurrentTitle"); } }
        public string CurrentArtist { get { return mArtist; } private set { Set(ref mArtist, value, "CurrentArtist"); } }
        public string CurrentAlbum { get { return mAlbum; } private set { Set(ref mAlbum, value, "CurrentAlbum"); } }
        public string CurrentAlbumArtURL
        {
            get { return mAlbumArt; }
            private set { Set(ref mAlbumArt, string.IsNullOrEmpty(value) ? DEFAULT_ALBUM_ART : value, "CurrentAlbumArtURL"); }
        }

        /// <summary>Time played of the current track, "m:ss".</summary>
        public string Progress { get { return mProgress; } private set { Set(ref mProgress, value, "Progress"); } }
        /// <summary>Length of the current track, "m:ss"; empty for a live stream.</summary>
        public string Duration { get { return mDuration; } private set { Set(ref mDuration, value, "Duration"); } }
        public double ProgressPercent { get; private set; }

        /// <summary>Lyrics can be looked up once the track's artist and title are known.</summary>
        public bool HasLyrics
        {
            get { return !string.IsNullOrEmpty(mArtist) && !string.IsNullOrEmpty(mTitle); }
        }

        public int SkipsRemaining
        {
            get { return mSkipsRemaining; }
            private set { mSkipsRemaining = value; NotifyPropertyChanged("SkipsRemaining"); }
        }

        public Playlist.PlaylistState PlaylistState
        {
            get { return mPlaylist != null ? mPlaylist.State : Playlist.PlaylistState.UNDERRUN; }
        }

        public bool bCurrentPlaylistIsAlive()
        {
            return mPlaylist != null;
        }

        /// <summary>
        /// Stops what plays and starts the station. The last argument is kept for the callers
        /// written before the service changed; false keeps the station's details overwritten.
        /// </summary>
        public void startPlaylist(BaseRadioApplication.MiroviaAction action, string url, string title, string formattype,
            string metadataurl, string contenttype, List<BaseRadioApplication.RadioStream> radioStreams, bool keepStation)
        {
            Stop();
            CurrentAction = action;
            CurrentStationURL = url ?? string.Empty;
            CurrentStation = title;
            NextStationFormatType = formattype;
            CurrentStationMetaDataURL = metadataurl;
            CurrentStationContentType = contenttype;
            CurrentRadioStreams = radioStreams;
            ShowItem(null);
            SkipsRemaining = SKIPS_PER_STATION;
            PlayerState = PlayerStates.BUFFERING;
            mStationStart = BaseReporter.unixTime();
            resetDormancyDispatcherTimer();
            BaseRadioApplication.AddToRecentlyPlayed(new RadioMenuItem { uri = url, title = title, folder = false, formattype = formattype, action = action, metadataurl = metadataurl, contenttype = contenttype, radioStreams = radioStreams });

            string streamUrl = BaseRadioApplication.chooseStream(url, radioStreams);
            if (formattype == "http/personal")
            {
                // A personal station's address answers with its playlist XML.
                mPlaylistClient = Platform.Platform.getWebClient();
                if (mPlaylistClient == null)
                {
                    Fail();
                    return;
                }
                mPlaylistClient.DownloadStringCompleted += PersonalPlaylistDownloaded;
                mPlaylistClient.DownloadStringAsync(new Uri(streamUrl));
                return;
            }
            bool isPlaylistFile = contenttype != null && (contenttype.Contains("scpls") || contenttype.Contains("mpegurl") || contenttype.Contains("x-ms-asx") || contenttype.Contains("text/"));
            Playlist playlist = isPlaylistFile
                ? new IcecastPlaylist(title, streamUrl, metadataurl, contenttype)
                : IcecastPlaylist.createPlaylistFromStreamURL(title, streamUrl, metadataurl, contenttype);
            Begin(playlist);
        }

        private void PersonalPlaylistDownloaded(object sender, DownloadStringCompletedEventArgs e)
        {
            if (sender != mPlaylistClient || e.Cancelled)
                return;
            XElement root = null;
            try
            {
                root = XElement.Parse(e.Result);
            }
            catch (Exception)
            {
            }
            if (root == null)
            {
                Fail();
                return;
            }
            Begin(new MiroviaPlaylist(root, NextStationFormatType));
        }

        private void Begin(Playlist playlist)
        {
            mPlaylist = playlist;
            playlist.PlaylistStateChangedHandler += (s, e) =>
            {
                if ((Playlist.PlaylistState)s == Playlist.PlaylistState.ERROR)
                    UIThread.Invoke(() => { if (mPlaylist == playlist) Fail(); });
            };
            if (playlist is IcecastPlaylist)
            {
                playlist.PlayListRefreshCompleteEvent = () => UIThread.Invoke(() => { if (mPlaylist == playlist && mHandler == null) PlayNext(); });
                playlist.Refresh();
            }
            else
            {
                PlayNext();
            }
        }

        /// <summary>Plays the playlist's next item; with none left the station ends.</summary>
        private void PlayNext()
        {
            if (mPlaylist == null || mPlaylist.GetCount() == 0)
            {
                Stop();
                return;
            }
            mItem = mPlaylist.Dequeue();
            mHandler = BaseRadioApplication.getMediaHandler(mItem);
            if (mHandler == null)
            {
                Fail();
                return;
            }
            if (NextStationFormatType != null)
            {
                CurrentStationFormatType = NextStationFormatType;
                NextStationFormatType = null;
            }
            Hook(mHandler, true);
            ShowItem(mItem);
            IcecastAudioItem icecast = mItem as IcecastAudioItem;
            if (icecast != null && !string.IsNullOrEmpty(icecast.MetaDataUrl))
            {
                icecast.MetaDataReadyEvent = () => UIThread.Invoke(() => { if (mItem == icecast) ShowItem(icecast); });
                icecast.BeginMetaDataFetch();
            }
            mHandler.Play(new Uri(mItem.contenturi, UriKind.RelativeOrAbsolute));
        }

        private void ShowItem(AudioItem item)
        {
            CurrentDisc = item != null ? item.disc : null;
            CurrentCut = item != null ? item.cut : null;
            // A stream's item carries the station's name until its own metadata names the song.
            CurrentTitle = item != null && item.title != mStation ? item.title : string.Empty;
            CurrentArtist = item != null ? item.artist : string.Empty;
            CurrentAlbum = item != null ? item.album : string.Empty;
            CurrentAlbumArtURL = item != null ? (item.albumart ?? item.cover) : null;
            int seconds;
            mLength = item != null && !(item is IcecastAudioItem) && int.TryParse(item.length, out seconds) ? TimeSpan.FromSeconds(seconds) : TimeSpan.Zero;
            Duration = mLength > TimeSpan.Zero ? Format(mLength) : string.Empty;
            Progress = string.Empty;
            NotifyPropertyChanged("CurrentDiscCutUpdated");
        }

        private void Hook(IMediaHandler handler, bool attach)
        {
            if (attach)
            {
                handler.PlayerStateChanged += Handler_PlayerStateChanged;
                handler.PropertyChanged += Handler_PropertyChanged;
                handler.StartOfMedia += Handler_StartOfMedia;
                handler.StopOfMedia += CurrentMediaHandler_StopOfMedia;
                handler.ShowErrorHandler += Handler_Error;
            }
            else
            {
                handler.PlayerStateChanged -= Handler_PlayerStateChanged;
                handler.PropertyChanged -= Handler_PropertyChanged;
                handler.StartOfMedia -= Handler_StartOfMedia;
                handler.StopOfMedia -= CurrentMediaHandler_StopOfMedia;
                handler.ShowErrorHandler -= Handler_Error;
            }
        }

        private void Handler_PlayerStateChanged(object sender, EventArgs e)
        {
            IMediaHandler handler = (IMediaHandler)sender;
            IMediaHandler.PlaybackStates state = handler.PlaybackState;
            UIThread.Invoke(() =>
            {
                if (handler != mHandler)
                    return;
                switch (state)
                {
                    case IMediaHandler.PlaybackStates.BUFFERING:
                    case IMediaHandler.PlaybackStates.UNDERRUN:
                        PlayerState = PlayerStates.BUFFERING;
                        break;
                    case IMediaHandler.PlaybackStates.PLAYING:
                        PlayerState = PlayerStates.PLAY;
                        break;
                    case IMediaHandler.PlaybackStates.ENDOFTRACK:
                        Hook(handler, false);
                        mHandler = null;
                        PlayerState = PlayerStates.TRANSITION;
                        PlayNext();
                        break;
                    case IMediaHandler.PlaybackStates.ERROR:
                        Fail();
                        break;
                }
            });
        }

        private void Handler_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IMediaHandler handler = (IMediaHandler)sender;
            UIThread.Invoke(() =>
            {
                if (handler != mHandler)
                    return;
                switch (e.PropertyName)
                {
                    case "ShoutcastTitle":
                        CurrentTitle = handler.ShoutcastTitle;
                        NotifyPropertyChanged("HasLyricsPropertyName");
                        break;
                    case "ShoutcastArtist":
                        CurrentArtist = handler.ShoutcastArtist;
                        NotifyPropertyChanged("HasLyricsPropertyName");
                        break;
                    case "Progress":
                        ProgressPercent = mLength > TimeSpan.Zero ? Math.Min(100.0, 100.0 * handler.Progress.Ticks / mLength.Ticks) : 0.0;
                        Progress = Format(handler.Progress);
                        break;
                }
            });
        }

        private void Handler_StartOfMedia(object sender, EventArgs e)
        {
            UIThread.Invoke(CheckStartTrialTimer);
        }

        private void Handler_Error(object sender, EventArgs e)
        {
            UIThread.Invoke(() => { if (sender == mHandler) Fail(); });
        }

        /// <summary>Starts counting a trial's listening time; the operator's controller does it.</summary>
        protected virtual void CheckStartTrialTimer()
        {
        }

        /// <summary>The handler stopped (the user, or the stream paused): the player stops.</summary>
        protected virtual void CurrentMediaHandler_StopOfMedia(object sender, EventArgs e)
        {
            Stop();
        }

        /// <summary>The station can't be played: the user is told and the player stops.</summary>
        private void Fail()
        {
            RadioReporter.reportStreamProblem(CurrentStationURL, true);
            Stop();
            BaseRadioApplication.DisplayError(PropertiesManager.GetProperty("StationNotAvailable") as string, false, "BasePlayerController", "Fail");
        }

        /// <summary>
        /// Stops playback and ends the station. The handler's StopOfMedia still reaches this
        /// controller, so a subclass hears of every stop; calling Stop again does nothing more.
        /// </summary>
        public void Stop()
        {
            IMediaHandler handler = mHandler;
            mHandler = null;
            if (handler != null)
            {
                handler.Stop();
                Hook(handler, false);
            }
            if (mPlaylistClient != null)
            {
                mPlaylistClient.CancelAsync();
                mPlaylistClient = null;
            }
            if (mPlaylist != null)
            {
                mPlaylist.Desist();
            }
            IcecastAudioItem icecast = mItem as IcecastAudioItem;
            if (icecast != null)
            {
                icecast.StopMediaDataFetch();
            }
            if (mStationStart != 0)
            {
                RadioReporter.reportStation(mStation, mStationStart, BaseReporter.unixTime() - mStationStart);
                mStationStart = 0;
            }
            if (mDormancyTimer != null)
            {
                mDormancyTimer.Stop();
            }
            if (IsActive)
            {
                PlayerState = PlayerStates.ENDOFPLAYLIST;
            }
        }

        /// <summary>Leaves the track; a user's skip counts against the station's skips, a ban does not.</summary>
        public void SkipCurrentTrack(bool countAsSkip)
        {
            if (countAsSkip)
            {
                if (SkipsRemaining <= 0)
                    return;
                SkipsRemaining--;
                RadioReporter.reportSkip(mTitle, mArtist);
            }
            if (mHandler != null)
            {
                Hook(mHandler, false);
                mHandler.Stop();
                mHandler = null;
            }
            PlayerState = PlayerStates.TRANSITION;
            PlayNext();
        }

        /// <summary>The app is left: playback stops.</summary>
        public void Deactivate()
        {
            Stop();
        }

        /// <summary>Blanks the station and track shown while another station is opened; RestoreMetaData puts them back.</summary>
        public void ClearPlayerPage()
        {
            mSavedMetaData = new[] { mStation, mTitle, mArtist, mAlbum, mAlbumArt };
            CurrentStation = string.Empty;
            ShowItem(null);
        }

        public void RestoreMetaData()
        {
            if (mSavedMetaData == null)
                return;
            CurrentStation = mSavedMetaData[0];
            CurrentTitle = mSavedMetaData[1];
            CurrentArtist = mSavedMetaData[2];
            CurrentAlbum = mSavedMetaData[3];
            CurrentAlbumArtURL = mSavedMetaData[4];
            mSavedMetaData = null;
        }

        /// <summary>The user did something: the dormancy countdown starts again while a station plays.</summary>
        public void resetDormancyDispatcherTimer()
        {
            if (mDormancyTimer == null)
            {
                mDormancyTimer = new DispatcherTimer { Interval = DORMANCY };
                mDormancyTimer.Tick += (s, e) => Stop();
            }
            mDormancyTimer.Stop();
            if (IsActive)
            {
                mDormancyTimer.Start();
            }
        }

        private static string Format(TimeSpan time)
        {
            return string.Format("{0}:{1:00}", (int)time.TotalMinutes, time.Seconds);
        }

        private void Set(ref string field, string value, string name)
        {
            if (field != value)
            {
                field = value;
                NotifyPropertyChanged(name);
            }
        }

        protected void NotifyPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
