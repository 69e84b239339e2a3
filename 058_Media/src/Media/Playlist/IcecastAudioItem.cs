/*
 * Represents a live stream entry whose now-playing metadata is polled from a separate URL and
 * copied into the inherited title, artist, album, albumart and length properties.
 * BeginMetaDataFetch starts an asynchronous download. Its completion handler parses the text,
 * updates the properties and raises MetaDataReadyEvent when anything changed. ParseMetaData arms a
 * one-shot timer whose callback calls BeginMetaDataFetch again, which forms a polling loop. Failed
 * or cancelled downloads retry after 10 seconds, and StopMediaDataFetch breaks the loop by
 * disposing the timer.
 */
namespace Media.Playlist
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Windows.Resources;

    public class IcecastAudioItem : AudioItem
    {
        private const int DEFAULT_TIME = 10000;
        /// <summary>
        /// Invoked with no arguments after a successful poll that changed title, artist, album,
        /// album art or length. It is a public field, so any caller can assign or clear it.
        /// </summary>
        public MetaDataReadyDelagate MetaDataReadyEvent;
        private string _MetaDataUrl;
        /// <summary>
        /// Values parsed from the latest poll, compared with the current properties before being
        /// copied over. Each keeps its previous value when a poll omits that key.
        /// </summary>
        private string NextAlbum;
        private string NextAlbumArt;
        private string NextArtist;
        private string NextTitle;
        private Platform.MiroviaWebClient mMetaDataWebClient;
        /// <summary>
        /// One delegate, built in the constructor, used to subscribe and unsubscribe on every web
        /// client the item creates.
        /// </summary>
        private DownloadStringCompletedEventHandler MyStringCompletedHandler;
        /// <summary>
        /// One-shot timer that drives the poll. It is created disarmed with due time -1 and armed
        /// by Change with no period, so it fires once and then waits until it is rearmed.
        /// </summary>
        private System.Threading.Timer RefreshMetaDataTimer;

        public IcecastAudioItem(string url, string title, string metadataurl, string contenttype)
        {
            this.title = title;
            this.artist = "";
            this.album = "";
            base.contenturi = url;
            base.contenttype = contenttype;
            this.MetaDataUrl = metadataurl;
            this.MyStringCompletedHandler = new DownloadStringCompletedEventHandler(this.mMetaDataWebClient_DownloadStringCompleted);
        }

        /// <summary>
        /// Detaches and disposes the web client, then disarms and disposes the timer. An
        /// ObjectDisposedException from an object that was already disposed is swallowed.
        /// </summary>
        ~IcecastAudioItem()
        {
            try
            {
                if (this.mMetaDataWebClient != null)
                {
                    this.mMetaDataWebClient.DownloadStringCompleted -= this.MyStringCompletedHandler;
                    this.mMetaDataWebClient.Dispose();
                    this.mMetaDataWebClient = null;
                }
                if (this.RefreshMetaDataTimer != null)
                {
                    this.RefreshMetaDataTimer.Change(-1, -1);
                    this.RefreshMetaDataTimer.Dispose();
                    this.RefreshMetaDataTimer = null;
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void BeginMetaDataFetch()
        {
            this.mMetaDataWebClient = Platform.Platform.getWebClient();
            if (this.mMetaDataWebClient != null)
            {
                this.mMetaDataWebClient.DownloadStringCompleted -= this.MyStringCompletedHandler;
                this.mMetaDataWebClient.CancelAsync();
                this.mMetaDataWebClient.Dispose();
                this.mMetaDataWebClient = null;
            }
            this.StopMediaDataFetch();
            // Created disarmed with (-1, -1); ParseMetaData or the completion handler arms it once
            // the download finishes.
            this.RefreshMetaDataTimer = new System.Threading.Timer(new TimerCallback(this.RefreshMetaData_TimerCallback), null, -1, -1);
            this.mMetaDataWebClient = Platform.Platform.getWebClient();
            this.mMetaDataWebClient.DownloadStringCompleted += this.MyStringCompletedHandler;
            // The current UTC ticks make each request URL unique, so a cached response is not
            // reused. The parameter is joined with '&', so MetaDataUrl is expected to already
            // contain a query string.
            this.mMetaDataWebClient.DownloadStringAsync(new Uri(this.MetaDataUrl + "&timestamp=" + DateTime.UtcNow.Ticks.ToString()));
        }

        private void mMetaDataWebClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (this.mMetaDataWebClient != null)
            {
                // Unhooked first so this client cannot invoke the handler again.
                this.mMetaDataWebClient.DownloadStringCompleted -= this.MyStringCompletedHandler;
            }
            if (e.Error != null)
            {
                if (this.RefreshMetaDataTimer == null)
                {
                    this.RefreshMetaDataTimer = new System.Threading.Timer(new TimerCallback(this.RefreshMetaData_TimerCallback), null, -1, -1);
                }
                // 0x2710 is 10000 ms, so after a failed download the next attempt runs once, 10
                // seconds later.
                this.RefreshMetaDataTimer.Change(0x2710, -1);
            }
            else if (e.Cancelled)
            {
                if (this.RefreshMetaDataTimer == null)
                {
                    this.RefreshMetaDataTimer = new System.Threading.Timer(new TimerCallback(this.RefreshMetaData_TimerCallback), null, -1, -1);
                }
                this.RefreshMetaDataTimer.Change(0x2710, -1);
            }
            else if (e.Result != null)
            {
                // ParseMetaData returns true only when the length value changed, and it also
                // schedules the next poll. The four comparisons below then add any change in
                // title, artist, album or art.
                bool changed = this.ParseMetaData(e.Result);
                if (this.NextTitle != this.title)
                {
                    this.title = this.NextTitle;
                    changed = true;
                }
                if (this.NextArtist != this.artist)
                {
                    this.artist = this.NextArtist;
                    changed = true;
                }
                if (this.NextAlbum != this.album)
                {
                    this.album = this.NextAlbum;
                    changed = true;
                }
                if (this.NextAlbumArt != base.albumart)
                {
                    base.albumart = this.NextAlbumArt;
                    changed = true;
                }
                if (changed && (this.MetaDataReadyEvent != null))
                {
                    this.MetaDataReadyEvent();
                }
            }
        }

        private bool ParseMetaData(string MetaData)
        {
            // Expects one "key: value" pair per line, with keys matched after trimming and
            // lower-casing. Lines that do not split on ": " into exactly two non-empty parts are
            // ignored, and that includes values that themselves contain ": ".
            string[] lines = MetaData.Split(new char[] { '\n' });
            string[] separator = new string[] { ": " };
            int dueTime = 0;
            string length = base.length;
            bool lengthChanged = false;
            // Cleared before the scan, so a poll without a length line leaves length null and
            // falls back to the 10 second interval.
            base.length = null;
            foreach (string line in lines)
            {
                string[] parts = line.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                {
                    switch (parts[0].Trim().ToLower())
                    {
                        case "title":
                            this.NextTitle = parts[1].Trim();
                            continue;

                        case "artist":
                            this.NextArtist = parts[1].Trim();
                            continue;

                        case "album":
                            this.NextAlbum = parts[1].Trim();
                            continue;

                        case "length":
                        {
                            string newLength = parts[1].Trim();
                            if (newLength != length)
                            {
                                lengthChanged = true;
                            }
                            base.length = newLength;
                            continue;
                        }
                        case "lga;0":
                        {
                            string albumArt = parts[1].Trim();
                            this.NextAlbumArt = string.IsNullOrEmpty(albumArt) ? (Platform.PropertiesManager.GetProperty("DefaultAlbumArtURL") as string) : albumArt;
                            continue;
                        }
                    }
                }
                continue;
            }
            try
            {
                // A parse failure, including one on a null length, leaves dueTime at 0.
                dueTime = int.Parse(base.length);
            }
            catch (Exception)
            {
            }
            if (this.RefreshMetaDataTimer == null)
            {
                this.RefreshMetaDataTimer = new System.Threading.Timer(new TimerCallback(this.RefreshMetaData_TimerCallback), null, -1, -1);
            }
            // The next poll is due 100 ms after the reported length in seconds, or 10 s when there
            // is none. For example, a length of 180 gives 180 * 1000 + 100 = 180100 ms.
            this.RefreshMetaDataTimer.Change((dueTime == 0) ? 0x2710 : ((dueTime * 0x3e8) + 100), -1);
            return lengthChanged;
        }

        private void RefreshMetaData_TimerCallback(object state)
        {
            this.BeginMetaDataFetch();
        }

        /// <summary>
        /// Disarms and disposes the timer so no further poll is scheduled. A download already in
        /// flight still completes, and its handler creates a new timer, so polling resumes from
        /// there.
        /// </summary>
        public void StopMediaDataFetch()
        {
            if (this.RefreshMetaDataTimer != null)
            {
                this.RefreshMetaDataTimer.Change(-1, -1);
                this.RefreshMetaDataTimer.Dispose();
                this.RefreshMetaDataTimer = null;
            }
        }

        public string MetaDataUrl
        {
            get
            {
                return this._MetaDataUrl;
            }
            private set
            {
                this._MetaDataUrl = value;
            }
        }
    }
}
