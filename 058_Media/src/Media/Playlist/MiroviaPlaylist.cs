/*
 * Playlist whose items come from server XML rather than from a URL. It cannot refresh itself, so
 * Refresh throws and Desist does nothing. Items are supplied either at construction or by later
 * parsePlaylistXML calls.
 */
namespace Media.Playlist
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Playlist filled from server XML; every item element becomes one MiroviaAudioItem, kept in
    /// document order.
    /// </summary>
    public class MiroviaPlaylist : Playlist
    {
        public MiroviaPlaylist(XElement xe, string type)
        {
            Logger.Log.Logger.Log("newPlaylist");
            this.mItems = new Queue<AudioItem>();
            base.ContentType = type;
            base.IsRefreshing = false;
            this.parsePlaylistXML(xe);
            // State is set after parsing, so the STOPPED change event fires with the items already
            // queued.
            base.State = PlaylistState.STOPPED;
            base.IsRefreshable = true;
        }

        public MiroviaPlaylist()
        {
            this.mItems = new Queue<AudioItem>();
            base.ContentType = null;
            // The playlist is empty until XML arrives, hence UNDERRUN.
            base.State = PlaylistState.UNDERRUN;
            base.IsRefreshable = true;
        }

        public MiroviaPlaylist(string type)
        {
            this.mItems = new Queue<AudioItem>();
            base.ContentType = type;
            base.State = PlaylistState.UNDERRUN;
            base.IsRefreshable = true;
        }

        public override void Desist()
        {
        }

        public MiroviaPlaylist(string uri, string type, bool bIsRefreshable = true)
        {
            this.mItems = new Queue<AudioItem>();
            base.ContentType = type;
            base.State = PlaylistState.STOPPED;
            base.IsRefreshable = bIsRefreshable;
        }

        public override void parsePlaylistXML(XElement xe)
        {
            // Items are appended to the existing queue rather than replacing it, so repeated calls
            // accumulate entries, while Sequence is overwritten on each call.
            base.Sequence = xe.getValue("sequence");
            IEnumerable<MiroviaAudioItem> enumerable = from s in xe.Elements("item") select new MiroviaAudioItem(s);
            foreach (MiroviaAudioItem item in enumerable)
            {
                this.mItems.Enqueue(item);
            }
            base.IsRefreshing = false;
        }

        public override void Refresh()
        {
            throw new NotSupportedException();
        }
    }
}
