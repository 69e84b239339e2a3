/*
 * Media playback contracts. Media hands out a Playback, and MediaNotification receives its state
 * changes, buffering, progress, size, URL changes and statistics. Each call names the Playback it
 * concerns, so one listener can serve several streams. Media_Fields numbers these notifications.
 */
namespace com.prirovel.client.sys
{
    public interface Media
    {
        Playback getPlaybackImpl();
    }

    public interface MediaNotification
    {
        void onDuration(Playback playback, int duraton);
        void onStarted(Playback playback);
        void onStopped(Playback playback);
        void onPaused(Playback playback);
        void onCompleted(Playback playback);
        void onClosed(Playback playback);
        void onError(Playback playback, string description, int code);
        void onBuffering(Playback playback, int duration);
        void onPlaying(Playback playback);
        void onPreempted(Playback playback);
        void onResumable(Playback playback);
        void onProgress(Playback playback, int endPercent, int startPercent);
        void onSize(Playback playback, int width, int height);
        void onURLChanged(Playback playback, System.Uri url);
        void onMediaStats(Playback playback, com.prirovel.client.sys.media.MediaStatisticsData data);
    }

    public struct Media_Fields
    {
        /// <summary>
        /// The codes run from -1 to 14 with no duplicates, but not in callback order. CLOSED is 0
        /// and ERROR is -1, and SIZE, STATUS and URLCHANGED fill 6, 7 and 10 between the playback
        /// states.
        /// </summary>
        public const int STARTED = 1;
        public const int STOPPED = 2;
        public const int COMPLETED = 5;
        public const int CLOSED = 0;
        public const int ERROR = -1;
        public const int BUFFERING = 3;
        public const int PLAYING = 4;
        public const int PREEMPTED = 8;
        public const int RESUMABLE = 9;
        public const int PROGRESS = 11;
        public const int PAUSED = 12;
        public const int DURATION = 13;
        public const int SIZE = 6;
        public const int STATUS = 7;
        public const int URLCHANGED = 10;
        public const int STATS = 14;
    }
}
