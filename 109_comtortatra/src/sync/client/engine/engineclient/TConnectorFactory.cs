/*
 * Defines connector type codes as distinct powers of two, from 2 up to 8388608. Several types can
 * therefore share one int through bitwise OR and be tested with AND; for example, CONTACT | SMS is
 * 66, and 66 & SMS is non-zero.
 */
namespace com.tortatra.sync.client.engine.engineclient
{
    public class TConnectorFactory
    {
        /// <summary>
        /// These codes start at 2, so bit 0 is not used by any of them.
        /// </summary>
        public const int CONTACT = 2;
        public const int FILE = 4;
        public const int ALBUM = 8;
        public const int LIST = 16;
        public const int SN = 32;
        public const int SMS = 64;
        public const int APPS = 128;
        public const int MESSAGE = 256;
        public const int PROFILE = 512;
        public const int FEED = 1024;
        public const int EVENT = 2048;
        public const int PHOTO = 4096;
        public const int VIDEO = 8192;
        public const int PHOTO_THUMBNAIL = 16384;
        public const int VIDEO_THUMBNAIL = 32768;
        public const int CONVERSATION_BROWSING = 65536;
        public const int SMS_BROWSING = 131072;
        public const int SETTINGS = 262144;
        public const int PHOTO_VIDEO = 524288;
        public const int PHOTO_VIDEO_THUMBNAIL = 1048576;
        public const int TASK = 2097152;
        public const int FILE_BROWSING = 4194304;
        public const int MUSIC = 8388608;
    }
}
