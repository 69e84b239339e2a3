/*
 * Network and file access. Every opener returns a CSISocket and reports through a NetNotification
 * with calls such as onOpened, onHeaders, onPacket, onEndOfData, onError and onClosed. remove,
 * mkdir and rmdir return nothing and answer only through the callback, while availfs returns its
 * figures as a long array.
 */
namespace com.prirovel.client.sys
{
    public interface Net
    {
        CSISocket socket(string host, int port, NetNotification callback, int timeout, NetOptions options);
        CSISocket dgram(string host, int port, NetNotification callback, NetOptions options);
        CSISocket http(string url, NetNotification callback, string[][] headers, ByteSegment body, string method, int timeout, NetOptions options);
        CSISocket sms(string address, string message, NetNotification callback);
        CSISocket dir(string dirname, NetNotification callback);
        CSISocket file(string path, int mode, NetNotification callback);
        void remove(string path, NetNotification callback);
        void mkdir(string path, NetNotification callback);
        void rmdir(string path, NetNotification callback);
        long[] availfs();
    }

    public interface NetNotification
    {
        void onCreated(CSISocket s);
        void onOpened(CSISocket s);
        void onHeaders(CSISocket s, int httpStatusCode, string[][] headers);
        /// <summary>
        /// The received bytes are the slice of data that starts at offset and runs for length
        /// bytes, not the whole array.
        /// </summary>
        void onPacket(CSISocket s, byte[] data, int offset, int length);
        void onEndOfData(CSISocket s);
        void onFile(CSISocket s, string filename);
        void onDirectory(CSISocket s, string subdir);
        void onWritten(CSISocket s);
        void onSmsSent(CSISocket s);
        void onError(CSISocket s, int code, string description);
        void onClosed(CSISocket s);
        void onRemoved(CSISocket s);
        void onSize(CSISocket s, long length);
        void onSeeked(CSISocket s, long position);
    }
}
