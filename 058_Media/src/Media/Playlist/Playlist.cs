/*
 * Base for playlists. It owns the queue of AudioItem entries that subclasses fill and exposes it
 * through Dequeue, Peek and GetCount. It also publishes a State whose every assignment is logged
 * and raises PlaylistStateChangedHandler. Subclasses supply Refresh, Desist and parsePlaylistXML.
 */
namespace Media.Playlist
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Xml.Linq;

    public abstract class Playlist
    {
        private EventHandler stateChangedHandlers;
        public PlayListRefreshCompleteDelegate PlayListRefreshCompleteEvent;
        private PlaylistState _state = PlaylistState.UNDERRUN;
        protected Queue<AudioItem> mItems;

        /// <summary>
        /// The accessors combine or remove the delegate in a compare-and-swap loop that retries
        /// until no other thread has changed the field in between, so concurrent subscriptions are
        /// not lost.
        /// </summary>
        public event EventHandler PlaylistStateChangedHandler
        {
            add
            {
                EventHandler original;
                EventHandler playlistStateChangedHandler = this.stateChangedHandlers;
                do
                {
                    original = playlistStateChangedHandler;
                    EventHandler updated = (EventHandler) Delegate.Combine(original, value);
                    playlistStateChangedHandler = Interlocked.CompareExchange<EventHandler>(ref this.stateChangedHandlers, updated, original);
                }
                while (playlistStateChangedHandler != original);
            }
            remove
            {
                EventHandler original;
                EventHandler playlistStateChangedHandler = this.stateChangedHandlers;
                do
                {
                    original = playlistStateChangedHandler;
                    EventHandler updated = (EventHandler) Delegate.Remove(original, value);
                    playlistStateChangedHandler = Interlocked.CompareExchange<EventHandler>(ref this.stateChangedHandlers, updated, original);
                }
                while (playlistStateChangedHandler != original);
            }
        }

        ~Playlist()
        {
            if (this.mItems != null)
            {
                this.mItems.Clear();
            }
        }

        /// <summary>
        /// Returns null only when no queue exists. On an empty queue, Queue.Dequeue throws
        /// InvalidOperationException, so GetCount should be checked first.
        /// </summary>
        public AudioItem Dequeue()
        {
            if (this.mItems != null)
            {
                return this.mItems.Dequeue();
            }
            return null;
        }

        public abstract void Desist();
        public int GetCount()
        {
            if (this.mItems != null)
            {
                return this.mItems.Count;
            }
            return 0;
        }

        public bool IsRefreshable { get; protected set; }

        public bool IsRefreshing { get; set; }

        /// <summary>
        /// Follows the same rule as Dequeue: null when there is no queue, and an exception when the
        /// queue is empty.
        /// </summary>
        public AudioItem Peek()
        {
            if (this.mItems != null)
            {
                return this.mItems.Peek();
            }
            return null;
        }

        /// <summary>
        /// The current PlaylistState value, boxed, is passed as the sender instead of the playlist.
        /// </summary>
        protected void PlaylistStateChanged()
        {
            if (this.stateChangedHandlers != null)
            {
                this.stateChangedHandlers(this._state, new EventArgs());
            }
        }

        public abstract void parsePlaylistXML(XElement x);
        public abstract void Refresh();
        public string ContentType { get; protected set; }

        public PlaylistState State
        {
            get
            {
                return this._state;
            }
            // Raises the change event even when the value is unchanged.
            set
            {
                this._state = value;
                Logger.Log.Logger.Log("[PlaylistState]\tset State=" + this._state);
                this.PlaylistStateChanged();
            }
        }

        public string Sequence { get; set; }

        /// <summary>
        /// UNDERRUN is the initial value of _state and is the state the empty MiroviaPlaylist
        /// constructors use.
        /// </summary>
        public enum PlaylistState
        {
            UNDERRUN,
            STOPPED,
            PLAYING,
            START,
            ERROR,
            FAILED,
            GET_SONG_LINKS
        }
    }
}
