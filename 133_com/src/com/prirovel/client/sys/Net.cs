/*
 * Defines the plain data and constants for the networking layer. NetOptions carries connection
 * settings, NetException carries an integer error type, Net_Fields holds the shared integer codes,
 * and NetworkInfo describes the current connection. NetOptions and NetworkInfo keep no logic
 * beyond their constructors, so callers fill and read the public fields directly.
 */
using System;

namespace com.prirovel.client.sys
{
    /// <summary>
    /// A mutable bag of connection settings, with every field public. Nothing here checks values,
    /// so proxy, interface and license fields hold whatever the caller passes.
    /// </summary>
    public class NetOptions
    {
        public String apn;
        public String apnUsername;
        public String apnPasswd;
        public String proxyHost;

        public int proxyPort;
        public int iface;
        public int useProxy;

        /// <summary>
        /// The license is kept as a byte array together with an offset and a length.
        /// </summary>
        public byte[] license;
        public int license_offset;
        public int license_length;
        public int buffer; //in ms

        /// <summary>
        /// Chains to the full constructor with nulls and zeros, so a default instance has every
        /// reference field null and every integer field 0.
        /// </summary>
        public NetOptions() : this(null, null, null, null, 0, 0, 0, null, 0, 0, 0)
        {
        }

        public NetOptions(String apn, String apnUser, String apnPwd, String proxyHost, int proxyPort, int useProxy, int iface,
            byte[] license, int license_offset, int license_length, int buffer)
        {
            this.apn = apn;
            this.apnUsername = apnUser;
            this.apnPasswd = apnPwd;
            this.proxyHost = proxyHost;
            this.proxyPort = proxyPort;
            this.useProxy = useProxy;
            this.iface = iface;
            this.license = license;
            this.license_offset = license_offset;
            this.license_length = license_length;
            this.buffer = buffer;
        }
    }

    /// <summary>
    /// An exception that carries an integer type along with its message. The type is set only in
    /// the constructor and read through Type, so callers can branch on a code instead of parsing
    /// the text.
    /// </summary>
    public class NetException : System.SystemException
    {

        internal int m_type;
        public virtual int Type
        {
            get
            {
                return m_type;
            }
        }


        public NetException(int type, String message)
            : base(message)
        {
            m_type = type;
        }
    }

    /// <summary>
    /// Constants are grouped by use, and groups reuse values: CLOSED and INTERNAL are both 0, and
    /// ERROR and GENERAL are both -1. A value therefore only has meaning inside its own group.
    /// </summary>
    public class Net_Fields
    {
        public const int CREATED = 21;
        public const int SEEKED = 19;
        public const int SIZE = 15;
        public const int REMOVED = 20;
        public const int HTTP_HEADERS = 11;
        public const int HTTP_STATUS = 10;
        public const int EOD = 8;
        public const int WRITTEN = 7;
        public const int OPENED = 6;
        public const int SMS_SENT = 4;
        public const int DIR = 3;
        public const int FILE = 2;
        public const int DATA = 1;
        public const int CLOSED = 0;
        public const int INTERNAL = 0;
        public const int SD = 1;
        public const int MUSIC = 2;
        public const int VIDEOS = 3;
        /// <summary>
        /// Error codes are negative, running from -1 to -7, so a negative result can be told apart
        /// from the non-negative event codes above.
        /// </summary>
        public const int ERROR = - 1;
        public const int GENERAL = - 1;
        public const int TIMEOUT = - 2;
        public const int NOT_FOUND = - 3;
        public const int APN_ERROR = - 4;
        public const int PROXY_ERROR = - 5;
        public const int INT_ERROR = - 6;
        public const int NO_NETWORK = - 7;
        public const int SHUT_RD = 0;
        public const int SHUT_WR = 1;
        public const int IFACE_ANY = 0;
        public const int IFACE_CELLULAR = 1;
        public const int IFACE_WIFI = 2;
        /// <summary>
        /// The file mode values are powers of two, so they can be combined with bitwise OR; for
        /// example READ | WRITE = 3. The seek origins 16 to 18 sit above the sum of all four modes
        /// (15).
        /// </summary>
        public const int FMODE_READ = 1;
        public const int FMODE_WRITE = 2;
        public const int FMODE_APPEND = 4;
        public const int FMODE_TRUNCATE = 8;
        public const int SEEK_START = 16;
        public const int SEEK_END = 17;
        public const int SEEK_CURRENT = 18;
        /// <summary>
        /// The masks are single bits from 1 to 16, so several can be OR-ed into one flags value and
        /// tested with AND.
        /// </summary>
        public const int APN_MASK = 1;
        public const int USE_PROXY_MASK = 2;
        public const int PROXY_HOST_MASK = 4;
        public const int PROXY_PORT_MASK = 8;
        public const int NETWORK_INTERFACE_MASK = 16;
        public const int PROXY_DEFAULT = 0;
        public const int PROXY_FORCE = 1;
        public const int PROXY_AVOID = 2;
    }

    /// <summary> Reports the status of the device's connectivity to the network.
    /// Class provides constants for the network class and for the
    /// CDMA and GSM levels.
    /// Convenience strings are provided to map levels values to human
    /// readable strings.
    /// </summary>

    public class NetworkInfo
    {
        //net class
        public const int NETWORK_CLASS_UNKNOWN = - 1;
        public const int NETWORK_CLASS_GSM = 0;
        public const int NETWORK_CLASS_CDMA = 1;
        public const int NETWORK_CLASS_WIFI = 2;
        public const int NETWORK_CLASS_WIMAX = 3;
        public const int NETWORK_CLASS_ETHERNET = 4;
        //cdma levels
        public const int LEVEL_UNKNOWN = - 1;
        public const int LEVEL_CDMA_1xRTT = 0;
        public const int LEVEL_CDMA_EVDO = 1;
        public const int LEVEL_CDMA_EVDOrA = 2;
        public const int LEVEL_CDMA_WiMAX = 3;
        //gsm levels
        public const int LEVEL_GSM_GPRS = 0;
        public const int LEVEL_GSM_EDGE = 1;
        public const int LEVEL_GSM_UMTS = 2;
        public const int LEVEL_GSM_HSDPA = 3;
        public const int LEVEL_GSM_HSUPA = 4;
        public const int LEVEL_GSM_HSPA = 5;

        /// <summary>
        /// Indexed by the NETWORK_CLASS_ constants 0 to 4. NETWORK_CLASS_UNKNOWN (-1) has no entry,
        /// so it must be checked before indexing.
        /// </summary>
        public static String[] networkClasses = new String[]{"GSM", "CDMA", "WIFI", "WIMAX", "ETHERNET"};

        /// <summary>
        /// Indexed by the CDMA level constants, which run from 0 to 3. The array holds five
        /// strings.
        /// </summary>
        public static String[] cdmaLevels = new String[]{"1xRTT", "EVDO", "EVDOrA", "WIMAX", "WiMAX"};

        /// <summary>
        /// Indexed by the GSM level constants 0 to 5, one string for each.
        /// </summary>
        public static String[] gsmLevels = new String[]{"GPRS", "EDGE", "UMTS", "HSDPA", "HSUPA", "HSPA"};

        public int netClass;
        public int netLevel;
        public String netName;
        public Boolean active;
        public Boolean isRoaming;
        public String mobileCountryCode;
        public String mobileNetworkCode;
        /// <summary>
        /// These string tags are separate from the integer NETWORK_CLASS_ values and are not
        /// derived from them.
        /// </summary>
        public const String CDMA = "cdma";
        public const String GSM = "gsm";
        public const String WIFI = "wifi";
        public const String WIMAX = "wimax";
        public const String ETHERNET = "eth";

        /// <summary>
        /// Class and level start at -1, the UNKNOWN value of their constant groups. netName stays
        /// null and isRoaming stays false until a caller sets them.
        /// </summary>
        public NetworkInfo()
        {
            netClass = - 1;
            netLevel = - 1;
            mobileCountryCode = null;
            mobileNetworkCode = null;
            active = false;
        }
    }
}
