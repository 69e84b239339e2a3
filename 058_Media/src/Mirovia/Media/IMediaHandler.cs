using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Threading;

namespace Mirovia.Media
{
    /// <summary>
    /// Abstract base for playback handlers. Subclasses supply buffering, playback, stopping, event
    /// hookup and muting; this class holds shared state and raises change events.
    /// </summary>
    public abstract class IMediaHandler : INotifyPropertyChanged
    {
        public enum ErrorStates { 
            GENERAL = 0, //Error Occurred - No detail
            SUCCESS = 1, //Success - No Error
            BADURI = 2, //Invalid URL - Check URL
            NONET = 3,  //No Network - Check Tethered/Cell/Wifi
            TETHERED = 4, //Serial Cable In PWR Mode - Toast and Return
            NULLREF = 5 //NULL Media URL - Toast and Return
        };

        public enum PlaybackStates { 
            NONE = 0,       //Owned by Other Media
            BUFFERING = 1,  //Buffering
            UNDERRUN = 2,   //To UI which displays buffering stats
            PLAYING = 3,    //Playing Audio
            ERROR = 4,      //Some Playback error - Show UR
            STOPPED = 5,    //Power Mode In Serial Cable So Show UR
            ENDOFTRACK = 6  //End of Track - Update UI - This could lead to delayed launcher
        };

        public enum BufferingStates { 
            NONE = 0,
            BUFFERING = 1,
            DONE = 2
        };

        //Public Properties
        public bool IsMuted
        {
            get
            {
                // Delegates to the subclass, so a subclass that does not support muting makes this
                // property throw.
                return getMuted();
            }
            set
            {
                setMuted(value);
            }
        }

        public abstract ErrorStates PlayCurrent();
        public abstract ErrorStates Buffer();
        public abstract ErrorStates Stop();

        //Event Handlers
        public abstract void registerEvents();
        public abstract void unregisterEvents();

        //Used to expose internal user Mute/Unmute presses.  Not Muted Muting
        public abstract bool getMuted();
        public abstract void setMuted(bool muteValue);

        private PlaybackStates mPlaybackState;
        private BufferingStates mBufferingState;
        private Duration mDuration;
        private int mBufferedPercent;
        private TimeSpan mProgress;

        //This controls whether or not Buffer() just buffers or buffers and then plays
        //After setting for a Play action, this value should ALWAYS be checked
        // WITHIN the buffer function before playing

        //There is a fundamental flaw that because of the lack or returned errors during
        //callbacks, this value needs to be immutable by other classes so that we don't play the
        //"error audio" :(
        protected Uri mUri;
        private String mShoutcastTitle;
        private String mShoutcastArtist;

        protected bool mPlayAfterBuffer;
        private bool mIsMute;

        //Overridden variable so that every instantiation is unique
        protected static int sNextSerial;

        /// <summary>
        /// Pre-increments on every read, so the first handler gets 1 and each read uses up a
        /// number.
        /// </summary>
        protected static int NextSerial
        {
            get { return ++sNextSerial; }
        }

        /// <summary>
        /// Set from NextSerial in the constructor, but the public setter lets callers overwrite it,
        /// so uniqueness is not enforced.
        /// </summary>
        public int SerialNumber
        {
            get;
            set;
        }

        public bool IsAAC
        {
            // Always false in this class.
            get { return false; }
        }

        public BufferingStates BufferingState 
        {
            get { return mBufferingState; }
            // Unlike PlaybackState, this raises both events even when the value is unchanged.
            protected set {
                mBufferingState = value;
                OnPropertyChanged("BufferingState");
                if(BufferStateChanged != null) BufferStateChanged(this, new EventArgs());
            }
        }
        
        public PlaybackStates PlaybackState 
        {
            get { return mPlaybackState; }
            protected set {
                // Events fire only on a real change. Setting the same state again only logs a
                // warning, so listeners never see duplicate states.
                if(mPlaybackState != value)
                {
                    mPlaybackState = value;
                    OnPropertyChanged("PlaybackState");
                    if(PlayerStateChanged != null) PlayerStateChanged(this, new EventArgs());
                }
                else
                {
                    Logger.Log.Logger.Log(
						"[WARNING] Trying to set playback to Duplicate State\t" + value.ToString()
					);
                }
            }
        }
        
        public int BufferedPercent 
        {
            get
            {
                return mBufferedPercent;
            }
            protected set
            {
                // No range check. The constructor starts this at -1, meaning no buffering progress
                // has been reported yet.
                mBufferedPercent = value;
                OnPropertyChanged("BufferedPercent");
                if(BufferProgressChanged != null) BufferProgressChanged(this, new EventArgs());
            }
        }
        
        public Duration Duration
        {
            get
            {
                return mDuration;
            }
            protected set {
                mDuration = value;
                OnPropertyChanged("Duration");
            }
        }

        public TimeSpan Progress
        {
            get
            {
                return mProgress;
            }
            protected set {
                mProgress = value;
                OnPropertyChanged("Progress");
            }
        }

        public String ShoutcastTitle
        {
            get
            {
                return mShoutcastTitle;
            }
            protected set
            {
                mShoutcastTitle = value;
                OnPropertyChanged("ShoutcastTitle");
            }
        }

        public String ShoutcastArtist
        {
            get
            {
                return mShoutcastArtist;
            }
            protected set
            {
                mShoutcastArtist = value;
                OnPropertyChanged("ShoutcastArtist");
            }
        }

        //Initialize Media Handler
        // Cannot be directly instantiated (Abstract)
        public IMediaHandler()
        {
            // Uses the field directly below so construction raises no change events before anyone
            // can subscribe.
            SerialNumber = NextSerial;
            mPlaybackState = PlaybackStates.NONE;
            mBufferingState = BufferingStates.NONE;
            mDuration = new Duration(new TimeSpan(0));
            // -1 means "not yet known", which is distinct from 0% buffered.
            mBufferedPercent = -1;
            mProgress = new TimeSpan(0, 0, 0);
        }

        //Set if the track should begin playing upon completion of buffering.
        // This is a latch that is reset in PlayCurrent and Buffer methods.
       public virtual void setPlayAfterBuffer(bool newValue)
        {
            mPlayAfterBuffer = newValue;
        }

        //Handle any UI updates for display
        protected void throwTick()
        {
            if(Tick != null) Tick(this, new EventArgs());
        }

        protected void throwEndOfMedia()
        {
            Logger.Log.Logger.Log("Init End Of Media Event");
            if(EndOfMedia != null)
            {
               EndOfMedia(this, new EventArgs());
            }
        }

        protected void throwErrorOfMedia()
        {
            Logger.Log.Logger.Log("Init Error Of Media Event");
            if(ErrorOfMedia != null)
            {
               ErrorOfMedia(this, new EventArgs());
            }
        }

        protected void throwStartOfMedia()
        {
            Logger.Log.Logger.Log("Init Start Of Media Event");
            if (StartOfMedia != null)
            {
                StartOfMedia(this, new EventArgs());
            }
        }

        protected void throwStopOfMedia()
        {
            Logger.Log.Logger.Log("Init Stop Of Media Event");
            if (StopOfMedia != null)
            {
                StopOfMedia(this, new EventArgs());
            }
        }

        //Watch for PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BufferStateChanged;
        public event EventHandler BufferProgressChanged;
        public event EventHandler PlayerStateChanged;
        public event EventHandler EndOfMedia;
        public event EventHandler ErrorOfMedia;
        public event EventHandler StartOfMedia;
        public event EventHandler StopOfMedia;
        public event EventHandler Tick;

        protected void OnPropertyChanged(String name)
        {
            // Copying to a local keeps a handler removed between the null check and the call from
            // causing a null dereference.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        //Buffer without playback
        public ErrorStates Buffer(Uri contentUri)
        {
            // A null address is rejected before mUri is touched, so the previous address stays in
            // place.
            if (contentUri == null) return ErrorStates.BADURI;

            Logger.Log.Logger.Log("IMediaHandler:Buffer(" + contentUri.ToString() + ")");

            mUri = contentUri;
            // Must be set before Buffer(), which reads this flag to decide whether to play once
            // buffering finishes.
            mPlayAfterBuffer = false;

            return Buffer();
        }

        //Seek to new track, buffer, and play
        public ErrorStates Play(Uri contentUri)
        {
            if (contentUri == null) return ErrorStates.BADURI;

            //Audio URL To Play
            Logger.Log.Logger.Log("IMediaHandler:Play(" + contentUri.ToString() + ")");

            // Overwrites any earlier address. A derived Buffer() always works on the latest one.
            mUri = contentUri;

            //Playback after buffering
            mPlayAfterBuffer = true;

            return Buffer();
        }


        /// <summary>
        ///  Called when we need to display an error
        ///  - Passed up to the client via an event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void mStreamSource_ShowError(Object sender, EventArgs e)
        {
            if(ShowErrorHandler != null)
            {
                ShowErrorHandler(sender, e);
            }
        }

        public event EventHandler ShowErrorHandler;
    }
}
