/*
 * Byte-sized mode flag that separates a URI message from an acknowledgement.
 */
namespace Valraria.Business.Services {
    internal enum CustomUriNfcMode : byte {
        Uri,
        Ack
    }
}
