/*
 * Builds an audio playlist item from one XML element by copying the text of named child elements
 * into string fields that this class sets but does not declare, so they come from AudioItem. Every
 * value goes through the getValue extension, so a missing child, or a null element, leaves that
 * field as String.Empty and writes a log line instead of throwing.
 */
using System.Xml.Linq;

namespace Media.Playlist
{
    public class MiroviaAudioItem : AudioItem
    {
        public MiroviaAudioItem(XElement xe) : base()
        {
            Logger.Log.Logger.Log("new AudioItem");
            // Fields are filled one by one in this order. Each call is independent, so a missing
            // child only affects its own field. For example, an element with no "cover" child
            // gives cover == String.Empty and one log entry.
            this.disc = xe.getValue("disc");
            this.cut = xe.getValue("cut");
            this.title = xe.getValue("title");
            this.artist = xe.getValue("artist");
            this.album = xe.getValue("album");
            this.cover = xe.getValue("cover");
            this.label = xe.getValue("label");
            this.version = xe.getValue("version");
            this.category = xe.getValue("category");
            this.state = xe.getValue("state");
            this.priority = xe.getValue("priority");
            this.created = xe.getValue("created");
            this.royalty = xe.getValue("royalty");
            this.length = xe.getValue("length");
            this.popularity = xe.getValue("popularity");
            this.release_date = xe.getValue("release_date");
            this.playlist_id = xe.getValue("playlist_id");
            this.weight = xe.getValue("weight");
            this.isrc = xe.getValue("isrc");
            this.amgid = xe.getValue("amgid");
            this.dna = xe.getValue("dna");
            this.sequence = xe.getValue("sequence");
            this.starttime = xe.getValue("starttime");
            this.offset = xe.getValue("offset");
            // The child read here is spelled "curtime", with a single r.
            this.currtime = xe.getValue("curtime");
            this.contenturi = xe.getValue("contenturi");
            this.lyrics = xe.getValue("lyrics");
            this.contentpreviewuri = xe.getValue("contentpreviewuri");
            this.contenttype = xe.getValue("contenttype");
            this.albumart = xe.getValue("albumart");
            this.ringtoneuri = xe.getValue("ringtoneuri");
            this.ringtoneart = xe.getValue("ringtoneart");
            this.artisturi = xe.getValue("artisturi");
            this.albumuri = xe.getValue("albumuri");
        }
    }
}
