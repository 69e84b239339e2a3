/*
 * Drives a Silverlight MediaElement for the IMediaHandler base class, turning the element's events
 * into the base's buffering and playback states and its throw notifications. PlayCurrent attaches
 * the handlers once, then sets the element's source on the UI dispatcher. MediaOpened starts
 * playback, CurrentStateChanged maps element states to PlaybackState and starts or stops a
 * one-second progress timer, and MediaEnded detaches the handlers and reports end of track. The
 * inherited mUri and mPlayAfterBuffer decide what is played and whether buffering leads straight
 * into playback. A web client download path copies a response into an isolated storage file. Stop
 * cancels that download and clears the source.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Platform;

namespace Mirovia.Media
{
    public class SilverlightMediaHandler : IMediaHandler
    {
        private MediaElement mMediaElement;
        /// <summary>
        /// The delegate instances are kept so unregisterEvents can detach exactly the ones that
        /// were attached. mMediaFailedHandler being non-null is also what registerEvents treats as
        /// "already registered".
        /// </summary>
        private RoutedEventHandler mMediaEndedHandler;
        private RoutedEventHandler mMediaOpenedHandler;
        private EventHandler<ExceptionRoutedEventArgs> mMediaFailedHandler;
        /// <summary>
        /// Stays null until the constructor's dispatcher callback runs, which is why every use
        /// checks for null first.
        /// </summary>
        private DispatcherTimer mProgressTimer;
        private RoutedEventHandler mMediaStateChangedHandler;
        /// <summary>
        /// Cancelled, disposed and nulled by Stop and by the finalizer, so a non-null value means a
        /// download may still be active.
        /// </summary>
        private MiroviaWebClient mWebClient;
        private IsolatedStorageFileStream mFileStream;

        /// <summary>
        /// The timer is created through Deployment.Current.Dispatcher because a DispatcherTimer
        /// ticks on the dispatcher it was made on. That keeps Tick on the UI thread, where the
        /// MediaElement's Position can be read.
        /// </summary>
        public SilverlightMediaHandler(MediaElement me)
        {
            mMediaElement = me;
            Deployment.Current.Dispatcher.BeginInvoke(() => {
                setupProgressTimer();
            });
        }

        /// <summary>
        /// The finalizer only cancels and disposes a pending web client. The file stream and the
        /// event subscriptions are not touched here.
        /// </summary>
        ~SilverlightMediaHandler()
        {
            if (mWebClient != null)
            {
                mWebClient.CancelAsync();
                mWebClient.Dispose();
                mWebClient = null;
            }
        }
    
        private void setupProgressTimer()
        {
            mProgressTimer = new DispatcherTimer();
            // A one-second interval means Progress and the tick notification refresh roughly once
            // per second while the timer runs.
            mProgressTimer.Interval = new TimeSpan(0, 0, 1);
            mProgressTimer.Tick += mProgressTimer_Tick;
        }
    
        /// <summary>
        /// Copies the element's current position into Progress before raising the tick, so
        /// listeners read the value that was just set.
        /// </summary>
        protected void mProgressTimer_Tick(object sender, EventArgs e)
        {
            if (mMediaElement != null)
            {
                TimeSpan ts = mMediaElement.Position;
                Progress = ts;
                throwTick();
            }            
        }
    
        /// <summary>
        /// Marks both states as buffering. With mPlayAfterBuffer set, it returns PlayCurrent's
        /// result, and BufferingState stays BUFFERING until MediaOpened or MediaFailed sets DONE.
        /// Otherwise it marks buffering DONE at once and returns SUCCESS.
        /// </summary>
        public override IMediaHandler.ErrorStates Buffer()
        {
            BufferingState = IMediaHandler.BufferingStates.BUFFERING;
            PlaybackState = IMediaHandler.PlaybackStates.BUFFERING;
            if (mPlayAfterBuffer)
            {
                return PlayCurrent();
            }
            else
            {
                BufferingState = IMediaHandler.BufferingStates.DONE;
            }
            return IMediaHandler.ErrorStates.SUCCESS;
        }

        public override IMediaHandler.ErrorStates PlayCurrent()
        {
            if (mMediaElement != null)
            {
                // Handlers are attached before the source is assigned, so MediaOpened and
                // MediaFailed for this source are not missed. Repeat calls are cheap because
                // registerEvents returns early once it has registered.
                registerEvents();
                Deployment.Current.Dispatcher.BeginInvoke(()=>{
                    // Clearing the source first means assigning mUri is always a change, so the
                    // element opens it again even when it equals the previous source.
                    mMediaElement.Source = null; 
                    mMediaElement.Source = mUri;
                    mMediaElement.Volume = 10;
                });
                // SUCCESS only means the work was queued on the dispatcher. Load failures arrive
                // later through MediaFailed.
                return IMediaHandler.ErrorStates.SUCCESS;
            }
            return IMediaHandler.ErrorStates.NULLREF;
        }

        /// <summary>
        /// Stopping is allowed only from PLAYING, BUFFERING or UNDERRUN. Any other state returns
        /// GENERAL with nothing changed. The PLAYING branch needs the element and returns NULLREF
        /// without it.
        /// </summary>
        public override IMediaHandler.ErrorStates Stop()
        {
            if (PlaybackState == IMediaHandler.PlaybackStates.PLAYING)
            {
                if (mMediaElement != null)
                {
                    if (mWebClient != null)
                    {
                        mWebClient.CancelAsync();
                        mWebClient.Dispose();
                        mWebClient = null;
                    }
                    PlaybackState = IMediaHandler.PlaybackStates.STOPPED;
                    mUri = null;
                    mMediaElement.Stop();
                    mMediaElement.Source = null;
                    throwStopOfMedia();
                }
                else
                {
                    return IMediaHandler.ErrorStates.NULLREF;
                }
                return IMediaHandler.ErrorStates.SUCCESS;
            } 
            else if (PlaybackState == IMediaHandler.PlaybackStates.BUFFERING || PlaybackState == IMediaHandler.PlaybackStates.UNDERRUN)
            {
                // While buffering, either a download or the element is enough to act on. Each one
                // is torn down only if present, and the stop notification is raised once.
                if (mWebClient != null || mMediaElement != null)
                {
                    if (mWebClient != null)
                    {
                        mWebClient.CancelAsync();
                        mWebClient.Dispose();
                        mWebClient = null;
                    }
                    mUri = null;
                    PlaybackState = IMediaHandler.PlaybackStates.STOPPED;
                    if (mMediaElement != null)
                    {
                        mMediaElement.Stop();
                        mMediaElement.Source = null;
                    }
                    throwStopOfMedia();
                }
                else
                {
                    return IMediaHandler.ErrorStates.NULLREF;
                }
                return IMediaHandler.ErrorStates.SUCCESS;
            }
            return IMediaHandler.ErrorStates.GENERAL;
        }

        /// <summary>
        /// Only the first call after construction, or after unregisterEvents, creates and attaches
        /// handlers. Later calls return at the mMediaFailedHandler check, which prevents the same
        /// handler being attached twice.
        /// </summary>
        public override void registerEvents()
        {
            if (mMediaFailedHandler != null)
            {
                return;
            }
            createEventHandlers();
            if (mMediaElement != null)
            {
                // The handler delegates are created on the calling thread, but subscribing is
                // queued onto the UI dispatcher along with the other element work.
                Deployment.Current.Dispatcher.BeginInvoke (()=>{
                    mMediaElement.MediaEnded += mMediaEndedHandler;
                    mMediaElement.MediaFailed += mMediaFailedHandler;
                    mMediaElement.MediaOpened += mMediaOpenedHandler;
                    mMediaElement.CurrentStateChanged += mMediaStateChangedHandler;
                });
            }
        }

        /// <summary>
        /// Detaches only the handlers that exist, then clears all four fields. The next
        /// registerEvents call will then create and attach a fresh set.
        /// </summary>
        public override void unregisterEvents()
        {
            if (mMediaElement != null)
            {
                if (mMediaEndedHandler != null)
                {
                    mMediaElement.MediaEnded -= mMediaEndedHandler;
                }
                if (mMediaFailedHandler != null)
                {
                    mMediaElement.MediaFailed -= mMediaFailedHandler;
                }
                if (mMediaOpenedHandler != null)
                {
                    mMediaElement.MediaOpened -= mMediaOpenedHandler;
                }
                if (mMediaStateChangedHandler != null)
                {
                    mMediaElement.CurrentStateChanged -= mMediaStateChangedHandler;
                }    
            }
            mMediaEndedHandler = null;
            mMediaOpenedHandler = null;
            mMediaFailedHandler = null;
            mMediaStateChangedHandler = null;
        }

        public override void setMuted(bool muteValue)
        {
            if (mMediaElement != null)
            {
                mMediaElement.IsMuted = muteValue;
            }
        }

        /// <summary>
        /// Returns false when there is no element, so a missing element looks the same as not
        /// muted.
        /// </summary>
        public override bool getMuted()
        {
            if (mMediaElement != null)
            {
                return mMediaElement.IsMuted;
            }
            return false;
        }

        /// <summary>
        /// Overwrites all four handler fields. registerEvents calls this only when
        /// mMediaFailedHandler is null, so earlier attached instances are not lost.
        /// </summary>
        public void createEventHandlers()
        {
            mMediaEndedHandler = new RoutedEventHandler(mMediaElement_MediaEnded);
            mMediaFailedHandler = new EventHandler<ExceptionRoutedEventArgs>(mMediaElement_MediaFailed);
            mMediaOpenedHandler = new RoutedEventHandler(mMediaElement_MediaOpened);
            mMediaStateChangedHandler = new RoutedEventHandler(mMediaElement_CurrentStateChanged);
        }

        /// <summary>
        /// Opening the source marks buffering DONE and starts playback. The PLAYING state itself is
        /// set later by CurrentStateChanged, not here.
        /// </summary>
        void mMediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            if (mMediaElement != null)
            {
                BufferingState = IMediaHandler.BufferingStates.DONE;
                var state = mMediaElement.CurrentState;
                mMediaElement.Play();
            }
            else
            {
                // An open event with no element is recorded as a playback ERROR, but no error
                // notification is raised.
                BufferingState = IMediaHandler.BufferingStates.DONE;
                PlaybackState = IMediaHandler.PlaybackStates.ERROR;
            }
        }

        /// <summary>
        /// BufferingState is set to DONE only when buffering was meant to lead into playback. The
        /// ERROR state and error notification happen in every case.
        /// </summary>
        void mMediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if (mPlayAfterBuffer)
            {
                BufferingState = BufferingStates.DONE;
            }
            PlaybackState = IMediaHandler.PlaybackStates.ERROR;
            throwErrorOfMedia();
        }

        /// <summary>
        /// Detaching here means the next PlayCurrent attaches a new set of handlers before loading
        /// the next source.
        /// </summary>
        void mMediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            unregisterEvents();
            PlaybackState = IMediaHandler.PlaybackStates.ENDOFTRACK;
            throwEndOfMedia();
        }

        /// <summary>
        /// Only the Playing, Stopped and Buffering states are mapped. Any other element state
        /// leaves PlaybackState and the timer as they are.
        /// </summary>
        void mMediaElement_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            MediaElement me = sender as MediaElement;
            Logger.Log.Logger.Log ("SilverlightMediaHandler::CurrentStateChanged:" + me.CurrentState);
            if (me.CurrentState == System.Windows.Media.MediaElementState.Playing)
            {
                PlaybackState = IMediaHandler.PlaybackStates.PLAYING;
                // The duration is taken when playback starts, since NaturalDuration is known only
                // after the media has opened.
                Duration = me.NaturalDuration;
                throwStartOfMedia();
                if (mProgressTimer != null && mProgressTimer.IsEnabled == false)
                {
                    mProgressTimer.Start();
                }
            }
            else if (me.CurrentState == System.Windows.Media.MediaElementState.Stopped)
            {
                // The element reaching Stopped is reported as ENDOFTRACK with a zero duration, and
                // the timer is halted so Progress stops updating.
                PlaybackState = IMediaHandler.PlaybackStates.ENDOFTRACK;
                Duration = new Duration(new TimeSpan(0));
                if (mProgressTimer != null && mProgressTimer.IsEnabled == true)
                {
                    mProgressTimer.Stop();
                }
            }
            else if (me.CurrentState == System.Windows.Media.MediaElementState.Buffering)
            {
                // The progress timer is paused while buffering and restarted when the element
                // returns to Playing.
                PlaybackState = IMediaHandler.PlaybackStates.BUFFERING;
                BufferingState = IMediaHandler.BufferingStates.BUFFERING;
                if (mProgressTimer != null && mProgressTimer.IsEnabled == true)
                {
                    mProgressTimer.Stop();
                }
            }
        }

        private void mWebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Logger.Log.Logger.Log ("Dl Progress Changed " + e.ProgressPercentage);
            // BufferedPercent follows the web client's percentage, 0 to 100.
            BufferedPercent = e.ProgressPercentage;
        }

        private void mWebClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            Logger.Log.Logger.Log ("SimpleMediaHandler:OpenReadCompleted");
            if (e.Error == null)
            {
                Logger.Log.Logger.Log ("SimpleMediaHandler:OpenReadCompleted:no error");
                // The file comes from getFileName in the application's isolated store.
                // OpenOrCreate reuses the same file for this handler on every download.
                mFileStream = new IsolatedStorageFileStream(getFileName(), FileMode.OpenOrCreate, IsolatedStorageFile.GetUserStoreForApplication());
                // Truncating first matters because a shorter download written over a longer
                // earlier file would otherwise leave the old bytes after the new ones.
                mFileStream.SetLength(0);
                Logger.Log.Logger.Log ("Done zeroing out file if it exists");
                // The whole response is read into one buffer whose size is the stream length cast
                // to int. A 3,000,000-byte response gives a 3,000,000-byte array, written to the
                // file in one call.
                int size = (int)e.Result.Length;
                byte[] downloadBytes = new byte[size];
                Logger.Log.Logger.Log ("Reading " + size + " bytes into a buffer");
                e.Result.Read(downloadBytes, 0, size);
                Logger.Log.Logger.Log ("Writing " + size + " bytes into a file");
                mFileStream.Write(downloadBytes, 0, size);
                BufferingState = IMediaHandler.BufferingStates.DONE;
                // With mPlayAfterBuffer set, playback starts through PlayCurrent, which plays mUri
                // rather than the file just written.
                if (mPlayAfterBuffer)
                { 
                    Logger.Log.Logger.Log ("PlayAfterBuffer");
                    PlayCurrent();
                }
                else
                {
                    Logger.Log.Logger.Log ("DontPlayAfterBuffer");
                }
            } 
            else
            {
                // A failed download only sets ERROR. Buffering state is not changed and no error
                // notification is raised.
                PlaybackState = IMediaHandler.PlaybackStates.ERROR;
            }
        }

        /// <summary>
        /// The name comes from this instance's hash code. A hash of 12345 gives "12345.mirovia", so
        /// each handler instance keeps reusing its own file.
        /// </summary>
        protected string getFileName()
        {
            return this.GetHashCode().ToString() + ".mirovia";
        }
    }
}
