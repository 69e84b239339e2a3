/*
 * Stands in for a media implementation when no player exists. player returns a playback object
 * that reports an error to its callbacks as soon as it is built. After that, start, pause, stop
 * and close only echo the matching notifications back. Volume and media time are stored and
 * returned without any effect, and the load, policy and license calls do nothing.
 */
using System;
using System.Windows;
using org.luaj.vm;

using com.prirovel.client.luaj;

namespace com.prirovel.client.sys.media
{
    public class NoVideoMedia : Media
    {
        public NoVideoMedia()
            : base()
        {
        }

        /// <summary>
        /// The callbacks object must not be null, because the PlaybackImpl constructor calls
        /// onError on it right away.
        /// </summary>
        public virtual Playback player(UIElement mediaElement, String url, MediaNotification callbacks)
        {
            Playback pb = new PlaybackImpl(this, callbacks);

            return pb;
        }

        public Playback getPlaybackImpl()
        {
            return null;
        }

        public virtual int[] getVideoRect()
        {
            return null;
        }

        /// <summary>
        /// Keeps the owning NoVideoMedia and the callback sink. Each control method fires the
        /// matching callback with this object as its source.
        /// </summary>
        private sealed class PlaybackImpl : Playback
        {
            private void InitBlock(NoVideoMedia enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            public NoVideoMedia Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }
            }
            /// <summary>
            /// Sets itemtime to -1 on every read before returning the stored position.
            /// </summary>
            public Fmp4Position Fmp4Time
            {
                get
                {
                    fmp4Pos.itemtime = -1;
                    return fmp4Pos;
                }
            }
            public int MediaTime
            {
                get
                {
                    return time;
                }

                set
                {
                    time = value;
                }
            }
            public int Volume
            {
                get
                {
                    return vol;
                }

                set
                {
                    vol = value;
                }
            }
            /// <summary>
            /// Always -1, because there is no media whose length could be known.
            /// </summary>
            public int Duration
            {
                get
                {
                    return -1;
                }
            }
            /// <summary>
            /// Starts at 50 and is only stored, so setting it changes nothing except the value read
            /// back.
            /// </summary>
            internal int vol = 50;
            private NoVideoMedia enclosingInstance;
            internal Fmp4Position fmp4Pos;
            internal int time;
            private MediaNotification callbacks;

            /// <summary>
            /// The error is raised inside the constructor, so the caller gets the onError callback
            /// before player returns the object. The error code is -1.
            /// </summary>
            public PlaybackImpl(NoVideoMedia enclosingInstance, MediaNotification callbacks)
            {
                InitBlock(enclosingInstance);
                this.callbacks = callbacks;
                callbacks.onError(this, "NoVideoMedia: no media implementation", -1);
            }

            override public String ToString()
            {
                return "NoVideoMedia.Playback." + GetHashCode();
            }

            /// <summary>
            /// Fires onStarted and then onPlaying at once, in that order, with no real playback in
            /// between.
            /// </summary>
            public void start()
            {
                callbacks.onStarted(this);
                callbacks.onPlaying(this);
            }

            public void pause()
            {
                callbacks.onPaused(this);
            }

            /// <summary>
            /// Always returns false, since no license can be applied.
            /// </summary>
            public Boolean setLicense(UIElement element, String license)
            {
                return false;
            }

            public void setUrl(UIElement element, String url)
            {
            }

            public void setPlaylist(UIElement e, PlaylistItem[] playlist)
            {
            }

            public void queuePlaylist(UIElement e, PlaylistItem[] playlist)
            {
            }

            public void setPolicy(String[][] policy)
            {
            }

            public void setCallback(SysClosureCallback callbacks)
            {
            }

            public void stop()
            {
                callbacks.onStopped(this);
            }

            public void close()
            {
                callbacks.onClosed(this);
            }

            public void setPolicy(string json_policy)
            {
            }
        }
    }

}
