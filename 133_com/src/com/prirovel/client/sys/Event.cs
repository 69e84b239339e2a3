/*
 * Event entry point between the platform and the client. Platform code posts pointer, app, screen,
 * battery, network and SD card events through the post methods, and the Handler installed with
 * setHandler receives the matching on calls. getHandler returns that Handler, and Foreground
 * reports whether the app is in front. Event_Fields holds the type, key, modifier and update codes
 * that travel in these calls.
 */
namespace com.prirovel.client.sys
{
    public interface Event
    {
        bool Foreground { get; }
        void setHandler(Handler handler);
        void postPointerEvent(int code, double x, double y, int screenId, int time);
        void postAppEvent(int code, string url, int time);
        void postScreenEvent(int code, int width, int height, string orientation, int screenId);
        void postBatteryEvent(int level);
        void postNetworkEvent();
        void postSDInsertedEvent(string path);
        void postSDRemovedEvent(string path);
        Handler getHandler();
    }

    public struct Event_Fields
    {
        /// <summary>
        /// Event type codes fall into bands: 1 to 10 cover input and the SD card, 16 to 19 the
        /// screen, 32 to 43 app and system events, and 64 the swipe gesture.
        /// </summary>
        public const int EVENT_TYPE_KEY_PRESSED = 1;
        public const int EVENT_TYPE_KEY_RELEASED = 2;
        public const int EVENT_TYPE_POINTER_PRESSED = 3;
        public const int EVENT_TYPE_POINTER_RELEASED = 4;
        public const int EVENT_TYPE_POINTER_DRAGGED = 5;
        public const int EVENT_TYPE_SD_INSERTED = 6;
        public const int EVENT_TYPE_SD_REMOVED = 7;
        public const int EVENT_TYPE_TOUCH_DOWN = 8;
        public const int EVENT_TYPE_TOUCH_UP = 9;
        public const int EVENT_TYPE_TOUCH_MOVE = 10;
        public const int EVENT_TYPE_SCREEN_ADDED = 16;
        public const int EVENT_TYPE_SCREEN_ENABLED = 17;
        public const int EVENT_TYPE_SCREEN_DISABLED = 18;
        public const int EVENT_TYPE_SCREEN_RESIZED = 19;
        public const int EVENT_TYPE_APP_BACKGROUND = 32;
        public const int EVENT_TYPE_APP_FOREGROUND = 33;
        public const int EVENT_TYPE_OPEN_URL = 34;
        public const int EVENT_TYPE_BATTERY = 35;
        public const int EVENT_TYPE_NETWORK = 36;
        public const int EVENT_TYPE_TVOUT = 37;
        public const int EVENT_TYPE_PUSH_RECEIVED = 38;
        public const int EVENT_TYPE_ORIENTATION = 41;
        public const int EVENT_TYPE_PUSH_REGISTER = 42;
        public const int EVENT_TYPE_BLUETOOTH = 43;
        public const int EVENT_TYPE_GESTURE_SWIPE = 64;
        /// <summary>
        /// Codes from 1024 upward are left free for user-defined event types.
        /// </summary>
        public const int EVENT_USER_TYPE_BASE = 1024;
        /// <summary>
        /// Character keys use their character values (Return 13, Backspace 8, Clear 127). All other
        /// keys take negative codes, so they cannot clash with a character.
        /// </summary>
        public const int KEY_RETURN = 13;
        public const int KEY_BACKSPACE = 8;
        public const int KEY_CLEAR = 127;
        public const int KEY_UP = -1;
        public const int KEY_DOWN = -2;
        public const int KEY_LEFT = -3;
        public const int KEY_RIGHT = -4;
        public const int KEY_SOFTMIDDLE = -5;
        public const int KEY_SOFTLEFT = -6;
        public const int KEY_SOFTRIGHT = -7;
        public const int KEY_MUTE = -8;
        public const int KEY_MENU = -9;
        public const int KEY_ANSWER = -10;
        public const int KEY_HANGUP = -11;
        public const int KEY_HOME = -12;
        public const int KEY_VOLUMEUP = -13;
        public const int KEY_VOLUMEDOWN = -14;
        /// <summary>
        /// Modifier bits combine with OR: holding Shift and Ctrl gives 1 | 4 = 5.
        /// </summary>
        public const int MOD_SHIFT = 1;
        public const int MOD_ALT = 2;
        public const int MOD_CTRL = 4;
        public const int BACKLIGHT = 11;
        /// <summary>
        /// App update codes run from 128 to 132, above every key and event type code in this
        /// struct.
        /// </summary>
        public const int APP_UPDATED = 128;
        public const int APP_UPDATE_AVAILABLE = 129;
        public const int APP_UPDATE_ERROR = 130;
        public const int APP_UPDATE_PROGRESS = 131;
        public const int APP_UPDATE_NOUPDATE = 132;
    }
}
