/*
 * Abstract base for one playable entry in a playlist. It is a flat set of string metadata whose
 * setters are protected, so only subclasses fill in values and callers can only read them. Every
 * value is kept as text, including numeric ones, and a subclass parses a value when it needs a
 * number.
 */
namespace Media.Playlist
{
    public abstract class AudioItem
    {
        /// <summary>
        /// Takes no arguments; a subclass sets whichever properties it has and leaves the rest
        /// null.
        /// </summary>
        protected AudioItem()
        {
        }

        public string disc { get; protected set; }

        public string cut { get; protected set; }

        public string title { get; protected set; }

        public string artist { get; protected set; }

        public string album { get; protected set; }

        public string cover { get; protected set; }

        public string label { get; protected set; }

        public string version { get; protected set; }

        public string category { get; protected set; }

        public string state { get; protected set; }

        public string priority { get; protected set; }

        public string created { get; protected set; }

        public string royalty { get; protected set; }

        /// <summary>
        /// Kept as text. IcecastAudioItem reads it as whole seconds with int.Parse to time its next
        /// metadata poll, and sets it to null when a poll carries no length line.
        /// </summary>
        public string length { get; protected set; }

        public string popularity { get; protected set; }

        public string release_date { get; protected set; }

        public string playlist_id { get; protected set; }

        public string weight { get; protected set; }

        public string isrc { get; protected set; }

        public string amgid { get; protected set; }

        public string dna { get; protected set; }

        public string sequence { get; protected set; }

        public string starttime { get; protected set; }

        public string offset { get; protected set; }

        public string currtime { get; protected set; }

        public string contenturi { get; protected set; }

        public string contentpreviewuri { get; protected set; }

        public string contenttype { get; protected set; }

        public string albumart { get; protected set; }

        public string ringtoneart { get; protected set; }

        public string ringtoneuri { get; protected set; }

        public string albumuri { get; protected set; }

        public string artisturi { get; protected set; }

        public string lyrics { get; protected set; }
    }
}
