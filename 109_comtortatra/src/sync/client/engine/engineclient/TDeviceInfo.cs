/*
 * Plain record of device identification strings: build versions, hardware names, manufacturer and
 * model, and telephony identifiers. Every field starts as an empty string rather than null, so
 * readers can use them without null checks.
 */
using System.Runtime;
using System.Runtime.CompilerServices;

namespace com.tortatra.sync.client.engine.engineclient
{

    public class TDeviceInfo
    {
        public string VERSION_RELEASE = "";
        public string VERSION_SDK = "";
        public string VERSION_INCREMENTAL = "";
        public string ID = "";
        public string DEVICE = "";
        public string BOARD = "";
        public string MANUFACTURER = "";
        public string FINGERPRINT = "";
        public string MODEL = "";
        public string PRODUCT = "";
        public string HOST = "";
        public string TEL_DEVICE_ID = "";
        public string TEL_SOFTWARE_VERSION = "";
        public string MSISDN = "";
    }
}
