/*
 * Holds the constants shared by the Lua client layer: version strings, a fallback total-memory
 * figure, `LString` key objects, device capability names, phone mode values and integer operation
 * IDs. The class holds no mutable state. Its only method rebuilds a change number from a fixed
 * literal each time it is called. The readonly `LString` fields are created once, when the type
 * initializes, and the same instances are then reused by every caller.
 */
using System;
using System.Collections.Generic;
using org.luaj.vm;
namespace com.prirovel.client.luaj
{
    public static class SysConstants
    {
        /// <summary>
        /// Because this and `PLATFORM_VERSION` are `const`, their values are copied into any
        /// calling assembly at compile time, so changing them requires rebuilding every assembly
        /// that uses them.
        /// </summary>
        public const string SYSAPI_LEVEL = "3.6";
        public const string PLATFORM_VERSION = "0.0.0";
        /*
         * Hard coded presumed total RAM for devices that don't support
         * requesting total RAM. 
         */
        public const long WINPHONE_PRESUMED_TOTAL_MEMORY_KBYTES = 800000; // 800MB

        /// <summary>
        /// Returns only the number from the fixed change literal, and builds a new string on every
        /// call.
        /// </summary>
        public static string GET_PLATFORM_CHANGE()
        {
            string str = "$Change: 192329 $";
            // `Remove(0, 9)` drops the nine characters of "$Change: ", and `Replace` then removes
            // the trailing " $". For example, "$Change: 192329 $" becomes "192329 $" and then
            // "192329". If the literal were ever shorter than nine characters, `Remove` would
            // throw `ArgumentOutOfRangeException`.
            return str.Remove(0, 9).Replace(" $", ""); // poor man's regex
        }

        /// <summary>
        /// These keys are built once through `LString.valueOf` and held as readonly references, so
        /// code that reads or writes table fields can reuse the same objects rather than create a
        /// new string for each lookup.
        /// </summary>
        public static readonly LString CODE = LString.valueOf("code");
        public static readonly LString X = LString.valueOf("x");
        public static readonly LString Y = LString.valueOf("y");
        public static readonly LString KEY = LString.valueOf("key");
        public static readonly LString RAWKEY = LString.valueOf("rawkey");
        public static readonly LString ALT = LString.valueOf("alt");
        public static readonly LString SHIFT = LString.valueOf("shift");
        public static readonly LString CTRL = LString.valueOf("ctrl");
        public static readonly LString SCREENID = LString.valueOf("screenid");
        public static readonly LString ANGLE = LString.valueOf("angle");
        public static readonly LString MAGNITUDE = LString.valueOf("magnitude");
        /// <summary>
        /// `T` ("t") and `TIME` ("time") are separate keys with different text, so one cannot stand
        /// in for the other.
        /// </summary>
        public static readonly LString T = LString.valueOf("t");
        public static readonly LString TIME = LString.valueOf("time");
        public static readonly LString ALTCHARS = LString.valueOf("altchars");
        public static readonly LString LEVEL = LString.valueOf("level");
        public static readonly LString DEVPATH = LString.valueOf("devpath");
        public static readonly LString LAT = LString.valueOf("lat");
        public static readonly LString LONG = LString.valueOf("long");
        public static readonly LString ACCURACY = LString.valueOf("accuracy");
        /// <summary>
        /// `I`, `I0`, `I1` and `N` are one- and two-letter key texts, and their spelling must match
        /// exactly whatever reads or writes them.
        /// </summary>
        public static readonly LString I = LString.valueOf("i");
        public static readonly LString I0 = LString.valueOf("i0");
        public static readonly LString I1 = LString.valueOf("i1");
        public static readonly LString N = LString.valueOf("n");

        // Device capability keys.
        public const string DEVICE_CAPS_KEY_RTSPSEEK = "rtspseek";
        /// <summary>
        /// Unlike the keys above, the capability names are plain `const` strings rather than
        /// `LString` objects, so they must be wrapped before they can be used where an `LString` is
        /// expected.
        /// </summary>
        public const string DEVICE_CAPS_KEY_PGDLSEEK = "pgdlseek";
        public const string DEVICE_CAPS_KEY_FMP4 = "fmp4"; // Fragmented MP4
        public const string DEVICE_CAPS_KEY_PGDL = "pgdl"; // Progressive Download
        public const string DEVICE_CAPS_LTE = "lte"; // Fourth-generation wireless
        public const string DEVICE_CAPS_HTTP_CACHE = "http_cache";

        // Phone modes.
        public const int MODE_AIRPLANE = 2;
        public const int MODE_SILENT = 3;

        public const int DEFAULT_MAX_INT = 16383;

        // Service operation IDs.
        public const int INIT = 0;
        /// <summary>
        /// The operation IDs are not numbered in declaration order; for example, `IS_FOREGROUND` is
        /// 29, `NINEPATCH` is 39 and `GPS` is 120. C# does not flag two `const` fields that share a
        /// value, so scan the whole list before choosing a number for a new ID.
        /// </summary>
        public const int RESOURCE = 1;
        public const int MAINLOOP = 2;
        /// <summary>
        /// Its value, 29, sits between `COUNTER` (28) and `AIO_TCP` (30) in numeric order, even
        /// though it is declared after `MAINLOOP`.
        /// </summary>
        public const int IS_FOREGROUND = 29;
        public const int SET_HANDLER = 3;
        public const int POST = 4;
        public const int QUEUE = 5;
        public const int DELAY = 6;
        public const int REPEAT = 7;
        public const int CANCEL = 8;
        public const int APPTIME = 9;
        public const int GPS = 120;
        public const int CALENDAR_ALERT = 136;
        public const int CALENDAR_ALERT_LIST = 137;
        public const int SET_ROOT = 10;
        public const int FILL = 11;
        public const int IMAGE = 12;
        public const int TRANS = 13;
        public const int CLIP = 14;
        public const int GLYPH = 15;
        public const int LIST = 16;
        public const int VIDEO = 17;
        public const int VAR = 18;
        public const int GETVARS = 19;
        public const int SETVARS = 20;
        public const int BUFFER = 21;
        public const int RENDER = 22;
        public const int TOIMAGE = 23;
        public const int FONT = 24;
        public const int PAINT_TEXT = 25;
        public const int FONT_TEXT = 26;
        public const int FONT_MEASURE = 27;
        public const int COUNTER = 28;
        public const int NINEPATCH = 39;
        public const int AIO_TCP = 30;
        public const int AIO_UDP = 31;
        public const int AIO_WRITE = 32;
        public const int AIO_CLOSE = 33;
        public const int AIO_HTTP = 34;
        public const int AIO_SMS = 35;
        public const int AIO_DIR = 36;
        public const int AIO_FREAD = 37;
        public const int AIO_SHUTDOWN = 38;
        public const int CACHE_KEYS = 40;
        public const int CACHE_PUT = 41;
        public const int CACHE_GET = 42;
        public const int CACHE_CLEAR = 43;
        public const int CACHE_STATUS = 44;
        public const int CACHE_AVAILFS = 45;
        public const int CACHE_FILESIZE = 46;
        public const int MEDIA_PLAYLIST = 47;
        public const int MEDIA_QUEUELIST = 48;
        public const int MEDIA_RESUME = 49;
        public const int MEDIA_PLAYER = 50;
        public const int MEDIA_STOP = 51;
        public const int MEDIA_CLOSE = 52;
        public const int MEDIA_PAUSE = 53;
        public const int MEDIA_GET_TIME = 54;
        public const int MEDIA_SET_TIME = 55;
        public const int MEDIA_GET_VOL = 56;
        public const int MEDIA_SET_VOL = 57;
        /// <summary>
        /// `MEDIA_PLAY` is 59, and no field in this class uses 58.
        /// </summary>
        public const int MEDIA_PLAY = 59;
        public const int UTIL_BASE32DECODE = 60;
        public const int UTIL_BASE32ENCODE = 61;
        public const int UTIL_BASE64DECODE = 62;
        public const int UTIL_BASE64ENCODE = 63;
        public const int UTIL_CRC32 = 64;
        public const int UTIL_LOG = 65;
        public const int UTIL_SYSLOG = 66;
        public const int UTIL_PACKBITS = 67;
        public const int UTIL_UNPACKBITS = 68;
        public const int UTIL_MD5 = 69;
        public const int UTIL_SHA1 = 70;
        public const int UTIL_APPEXIT = 71;
        public const int UTIL_JSONDECODE = 72;
        public const int UTIL_JSONENCODE = 73;
        public const int DEVICE_HASCLASS = 90;
        public const int DEVICE_NETWORK = 91;
        public const int DEVICE_PROMPTUSER = 92;
        public const int DEVICE_SHOWKEYBOARD = 93;
        public const int DEVICE_GETMODE = 94;
        public const int DEVICE_BATTERY = 95;
        public const int DEVICE_SIGNAL_LEVEL = 96;
        public const int DEVICE_AVAILMEM = 97;
        public const int DEVICE_TOTALMEM = 98;
        public const int DEVICE_BROWSER = 99;
        public const int DEVICE_CREDENTIALS = 100;
        public const int DEVICE_VIBRATE = 101;
        public const int DEVICE_SETMENUS = 102;
        public const int DEVICE_PATHS = 103;
        public const int DEVICE_LOCALIZE = 135;
        public const int DEVICE_GPS = 104;
        public const int DEVICE_UPGRADE = 105;
        public const int DEVICE_PUSH_REGISTER = 106;
        public const int DEVICE_PUSH_ENABLED = 134;
        public const int DEVICE_CAPS = 107;
        public const int DEVICE_TVOUT = 108;
        public const int DEVICE_UNIMPLEMENTED = 109;
        public const int AIO_FILE = 110;
        public const int AIO_READ = 111;
        public const int AIO_SEEK = 112;
        public const int AIO_SIZE = 113;
        public const int AIO_REMOVE = 114;
        public const int AIO_MKDIR = 115;
        public const int AIO_RMDIR = 116;
        public const int AIO_AVAILFS = 117;
        public const int UI_LOAD = 118;
        public const int UI_LOAD_INDEX = 119;
        public const int UI_LOAD_NEW_INDEX = 123;
        /// <summary>
        /// `DECODE` and `SIZE` (130, 131) sit next to `DEVICE_INDEX` and `DEVICE_NEWINDEX` (132,
        /// 133), and the 134–137 range is spread across the device, GPS and calendar IDs declared
        /// earlier.
        /// </summary>
        public const int DECODE = 130;
        public const int SIZE = 131;
        public const int DEVICE_INDEX = 132;
        public const int DEVICE_NEWINDEX = 133;
        /// <summary>
        /// `LUA_REQUEST` and `LUA_RESPONSE` are a consecutive pair, 200 and 201, well above every
        /// other operation ID here.
        /// </summary>
        public const int LUA_REQUEST = 200;
        public const int LUA_RESPONSE = 201;

        /// <summary>
        /// These screen values reuse 1–3, which the operation IDs also use for `RESOURCE`,
        /// `MAINLOOP` and `SET_HANDLER`. A screen value and an operation ID are therefore not
        /// interchangeable, even when they are numerically equal.
        /// </summary>
        public const int SCREEN__INDEX = 1;
        public const int SCREEN_SETROOT = 2;
        public const int SCREEN_CONFIG = 3;



        /// <summary>
        /// These keys are created with the `LString` constructor rather than `LString.valueOf` as
        /// above. Each is still built only once and shared through a readonly field.
        /// </summary>
        public static readonly LString _PACKAGE = new LString("_PACKAGE");
        public static readonly LString LOOP = new LString("loop");
        public static readonly LString CVEL = new LString("cvel");
        public static readonly LString TEXT = new LString("text");
        public static readonly LString APN = new LString("apn");
        public static readonly LString APN_USERNAME = new LString("apn_username");
        public static readonly LString APN_PASSWORD = new LString("apn_password");
        /// <summary>
        /// The field is named `USE_PROXY`, but its key text is just "proxy", while its neighbours
        /// spell out "proxy_host" and "proxy_port". Any code that matches on text must use "proxy".
        /// </summary>
        public static readonly LString USE_PROXY = new LString("proxy");
        public static readonly LString PROXY_HOST = new LString("proxy_host");
        public static readonly LString PROXY_PORT = new LString("proxy_port");
        public static readonly LString NET_INTERFACE = new LString("netinterface");
        public static readonly LString TV_OUT = new LString("tvout");
        /// <summary>
        /// `BUFFER_OPTION` is the string key "buffer" and is unrelated to the integer operation ID
        /// `BUFFER` (21), so the two must not be confused when options or operations are looked up.
        /// </summary>
        public static readonly LString BUFFER_OPTION = new LString("buffer");
        public static readonly LString LICENSE = new LString("license");

    }
}
